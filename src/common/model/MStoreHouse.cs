/*
 * Holds a snapshot marked for LitJson mapping: a last-update string, driver and possible-driver
 * arrays, and aerodynamic, engine and tyre component arrays. Each array has a read-write property
 * and a get-method for its first element.
 */
using LitJson;

namespace common.model
{
	public class MStoreHouse
	{
		[JsonMapper.Include]
		private string lastUpdate;

		[JsonMapper.Include]
		private MDriver[] mqrdriver;

		[JsonMapper.Include]
		private MDriver[] mqrpossibledriver;

		[JsonMapper.Include]
		private MQRComponent[] mqraerodynamic;
		
		[JsonMapper.Include]
		private MQRComponent[] mqrengine;
		
		[JsonMapper.Include]
		private MQRComponent[] mqrtyres;

		public MStoreHouse ()
		{
		}

		public string LastUpdate {
			get {
				return this.lastUpdate;
			}
			set {
				lastUpdate = value;
			}
		}

		public MDriver[] Mqrdriver {
			get {
				return this.mqrdriver;
			}
			set {
				mqrdriver = value;
			}
		}
		
		/// <summary>
		/// Needs a non-null, non-empty array or the indexing throws; the aerodynamic, engine and
		/// tyre getters below share this rule.
		/// </summary>
		public MDriver getMQRDriver ()
		{
			return mqrdriver[0];
		}

		public MDriver[] Mqrpossibledriver {
			get {
				return this.mqrpossibledriver;
			}
			set {
				mqrpossibledriver = value;
			}
		}

		/// <summary>
		/// Unlike the other first-element getters, returns null for a null or empty array.
		/// </summary>
		public MDriver getMQRPossibleDriver ()
		{
			if (mqrpossibledriver != null && mqrpossibledriver.Length > 0)
				return mqrpossibledriver[0];
			return null;
		}
		
		public MQRComponent[] Mqraerodynamic {
			get {
				return this.mqraerodynamic;
			}
			set {
				mqraerodynamic = value;
			}
		}

		public MQRComponent getMQRAerodynamic ()
		{
			return mqraerodynamic[0];
		}

		public MQRComponent[] Mqrengine {
			get {
				return this.mqrengine;
			}
			set {
				mqrengine = value;
			}
		}

		public MQRComponent getMQREngine ()
		{
			return mqrengine[0];
		}
		
		public MQRComponent[] Mqrtyres {
			get {
				return this.mqrtyres;
			}
			set {
				mqrtyres = value;
			}
		}

		public MQRComponent getMQRTyres ()
		{
			return mqrtyres[0];
		}
	}
}
