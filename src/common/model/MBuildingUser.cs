/*
 * Pairs a building and a user for LitJson mapping; the structure field is exposed as Building, and
 * both properties have get-method twins.
 */
using LitJson;

namespace common.model
{
	public class MBuildingUser
	{
		[JsonMapper.Include]
		private MBuilding structure;
		
		[JsonMapper.Include]
		private MUser user;

		public MBuildingUser ()
		{
		}
		
		public MBuilding Building {
			get{
				return structure;
			}
			set {
				structure = value;
			}
		}
		
		public MBuilding getBuilding ()
		{
			return this.Building;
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
			return this.User;
		}
	}
}
