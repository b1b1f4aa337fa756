/*
 * Links a user and a car; JSON mapping includes the user and ignores the car.
 */
using LitJson;

namespace common.model
{
	public class MCarUser
	{
		[JsonMapper.Include]
		private MUser user;
		
		[JsonMapper.Ignore]
		private MQRCar car;

		public MCarUser ()
		{
		}

		public MUser User {
			get{
				return user;
			}
			set {
				user = value;
			}
		}
	}
}
