/*
 * Pairs a driver with its user for LitJson mapping, each reachable through a read-write property
 * or a get-method returning the same reference.
 */
using LitJson;

namespace common.model
{
	public class MDriverUser
	{
		[JsonMapper.Include]
		private MDriver driver;	
		
		[JsonMapper.Include]
		private MUser user;

		public MDriverUser ()
		{
		}
		
		public MDriver Driver {
			get{
				return driver;
			}
			set {
				driver = value;
			}
		}
		
		public MDriver getDriver ()
		{
			return driver;
		}
		
		public MUser User {
			get{
				return user;
			}
			set {
				user = value;
			}
		}
		
		public MUser getUser ()
		{
			return user;
		}
	}
}
