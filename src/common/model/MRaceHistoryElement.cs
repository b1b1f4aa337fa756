/*
 * Records one past race between you and another race user: track (default 1), winner id, both
 * times, challenge date, each side's win count and a direction string.
 */
using LitJson;

namespace common.model
{
	public class MRaceHistoryElement
	{
		public viewer.model.MRaceUser you;
		public viewer.model.MRaceUser other;
		
		// track number
		public int track = 1;
		// Result has the winner id
		public int winnerId;
		public int yourTime;
		public int otherTime;
		public long challengeDate;
		public int challengerNumWin;
		public int challengedNumWin;
		public string direction;
		
		public MRaceHistoryElement () {}
	}
}
