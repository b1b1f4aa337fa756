/*
 * Talent scout building: uses the same upgrade formulas as the other buildings, but finishing an
 * upgrade also asks MTalentScout to propose new drivers. Level selects the schools list and the
 * age window used when improving drivers.
 */
using UnityEngine;
using common.model;

namespace common.model
{
	public class MScoutOffice : MBuilding
	{
		public const int 	VALUE_ADAPTER	= 10000;
		public const int TIME_ADAPTER = 230;
		

		public override MWorker  onFinishWorking(object topass = null)
		{
			// The base runs first, so Level is already raised before new drivers are proposed.
			base.onFinishWorking(topass);

			MTalentScout.getInstance ().proposeNewDrivers ();

			return this;
		}

		public override int getUpgradeCost()
		{
			return Mathf.FloorToInt(Mathf.Pow(getMaxLevel(), ((Level + 1) *2 ) /(float)getMaxLevel())  * VALUE_ADAPTER);

		}
		
		public override int getUpgradeTime()
		{
			// At Level 1, 5^(2/1.5) ≈ 8.55 is floored to 8, and 8 × 230 = 1840.
			return Mathf.FloorToInt(Mathf.Pow(TIME_POW_BASE, (Level + 1) / CUT_TIME) ) * TIME_ADAPTER ;
		}
		
		public override int getUpgradeSkipCost()
		{
			if (isWorking())
				return Mathf.RoundToInt(getTimeToCompleteWorking() / MBuilding.BOOST_TIME_ADAPTER) + 1;
			
			return 0;
		}
		
		
		public override string getFinishString(){		
			var dic = new System.Collections.Generic.Dictionary<string, string>();
			dic.Add("component", Translate.l("building.talentScout.description"));
			return Translate.l("garage.notification.upgraded", dic, true);
		}
		public override string getTranslationKey()
		{
			return "building.talentScout.description";
		}
		public override MBuilding.BuildingType getType()
		{
			return MBuilding.BuildingType.QRScoutOffice;
			
		}

		public System.Collections.Generic.List<MDriver.Schools> getAvailableSchools(){
			System.Collections.Generic.List<MDriver.Schools> schools = new System.Collections.Generic.List<MDriver.Schools>();
			// The list length follows Level: 1, 2, 3, 3 and 4 entries for levels 1 to 5, and 4 for
			// any other value.
			switch (Level){
				case 1: schools.Add(MDriver.Schools.Dragon);
				break;
				case 2: schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
				break;
				case 3: schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
				break;
				case 4: schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
				break;
				case 5:
				default: schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
						schools.Add(MDriver.Schools.Dragon);
				break;
			}
			return schools;
		}

		public int getImproveMinAge(){
			// Together with getImproveMaxAge this gives an age window per level: 26–27 at levels 1
			// and 2, 24–25 at 3, 21–23 at 4, and 18–20 at 5 or any other value.
			switch (Level){	
				case 5:
				default: return 18;
				case 4: return 21;
				case 3: return 24;
				case 2: return 26;
				case 1: return 26;
			}
		}

		public int getImproveMaxAge(){
			switch (Level){
				case 5:
				default: return 20;
				case 4: return 23;
				case 3: return 25;
				case 2: return 27;
				case 1: return 27;
			}
		}
	}
}
