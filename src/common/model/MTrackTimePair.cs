/*
 * Pairs a track id and a time; a JSON field can equal to 1 sets canChallenge, and any other value
 * clears it.
 */
using LitJson;

namespace common.model
{
	public class MTrackTimePair
	{
		public int tid;
		public int time;
		public bool canChallenge = true;
		
		public MTrackTimePair () {}
		
		[JsonMapper.Include]
		private int can {
			set { this.canChallenge = (value == 1)? true : false; }
		}
	}
}
