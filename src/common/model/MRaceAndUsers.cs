/*
 * Bundles a race with an array of its race users as two public fields.
 */
using LitJson;

namespace common.model
{
	public class MRaceAndUsers
	{
		public viewer.model.MRace race;
		public viewer.model.MRaceUser[] users;
		
		public MRaceAndUsers () {}
	}
}
