/*
 * Carries integer weight, power, canalizing and grip amounts, the same names MSkill switches on,
 * each marked for LitJson mapping with a plain read-write property; all start at 0.
 */
using LitJson;

namespace common.model
{
	public class MImproveData
	{
		[JsonMapper.Include]
		private int weight;
		[JsonMapper.Include]
		private int power;
		[JsonMapper.Include]
		private int canalizing;
		[JsonMapper.Include]
		private int grip;
		public MImproveData ()
		{
		}
		
		public int Weight {
			get{ 
				return weight;
			}
			set{
				weight= value;
			}
		}

		public int Power {
			get{ 
				return power;
			}
			set{
				power= value;
			}
		}

		public int Canalizing {
			get{ 
				return canalizing;
			}
			set{
				canalizing= value;
			}
		}

		public int Grip {
			get{ 
				return grip;
			}
			set{
				grip= value;
			}
		}
	}
}
