/*
 * Garage building: computes MBuilding upgrade costs and times as power curves of Level, and caps
 * component level by the garage's level.
 */
using UnityEngine;
using common.model;

namespace common.model
{
	public class MGarage : MBuilding
	{
		public const int 	VALUE_ADAPTER	= 10000;
		public const int TIME_ADAPTER = 230;

		public override int getUpgradeCost()
		{
			// At Level 4 with a max of 5, the exponent is 10/5 = 2, so the cost is 25 × 10000 =
			// 250000.
			return Mathf.FloorToInt(Mathf.Pow(getMaxLevel(), ((Level + 1) *2 ) /(float)getMaxLevel())  * VALUE_ADAPTER);
		}
		
		public override int getUpgradeTime()
		{
			// The power is floored before multiplying, so times are multiples of 230: at Level 2,
			// 5^(3/1.5) = 25 gives 5750.
			return Mathf.FloorToInt(Mathf.Pow(MBuilding.TIME_POW_BASE, (Level + 1) / MBuilding.CUT_TIME) ) * TIME_ADAPTER ;
		}
		
		public override int getUpgradeSkipCost()
		{
			if (isWorking())
				return Mathf.RoundToInt(getTimeToCompleteWorking() / MBuilding.BOOST_TIME_ADAPTER) + 1;
			
			return 0;
		}		
		public override string getFinishString(){		
			var dic = new System.Collections.Generic.Dictionary<string, string>();
			dic.Add("component", Translate.l("building.garage.description"));
			return Translate.l("garage.notification.upgraded", dic, true);
		}
		public override string getTranslationKey()
		{
			return "building.garage.description";
		}
		public override MBuilding.BuildingType getType()
		{
			return MBuilding.BuildingType.QRGarage;
			
		}
		public int getMaxComponentLevel()
		{
			// Levels outside 1–5 fall to the default of 3.
			switch (Level)
			{
				case 1:
				default: return 3;
				case 2: return 6;
				case 3: return 10;
				case 4: return 14;
				case 5: return 20;
			}
		}
		
	}
}
