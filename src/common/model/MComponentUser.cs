/*
 * Pairs a component with its user for LitJson mapping; each field is reachable through a
 * read-write property and an equivalent get-method returning the same reference.
 */
using LitJson;

namespace common.model
{
	public class MComponentUser
	{
		[JsonMapper.Include]
		private MQRComponent component;	
		
		[JsonMapper.Include]
		private MUser user;

		public MComponentUser ()
		{
		}
		
		public MQRComponent Component {
			get{
				return component;
			}
			set {
				component = value;
			}
		}
		
		public MQRComponent getComponent ()
		{
			return component;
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
