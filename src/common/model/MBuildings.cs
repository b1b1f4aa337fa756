/*
 * Holds three buildings in private fields marked for LitJson mapping, each exposed through a
 * read-write property and null until set.
 */
using LitJson;

namespace common.model
{
	public class MBuildings
	{
		[JsonMapper.Include]
		private MBuilding qrgarage;

		[JsonMapper.Include]
		private MBuilding qrgymdrivers;

		[JsonMapper.Include]
		private MBuilding qrscoutoffice;

		public MBuildings ()
		{
		}
		
		public MBuilding QRGarage {
			get {
				return this.qrgarage;
			}
			set {
				qrgarage = value;
			}
		}

		public MBuilding QRGymDrivers {
			get {
				return this.qrgymdrivers;
			}
			set {
				qrgymdrivers = value;
			}
		}

		public MBuilding QRScoutOffice {
			get {
				return this.qrscoutoffice;
			}
			set {
				qrscoutoffice = value;
			}
		}
	}
}
