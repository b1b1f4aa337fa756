/*
 * Driver training building: uses the garage's upgrade cost, time and skip-cost formulas with its
 * own type and texts, and caps driver level by building level.
 */
using UnityEngine;
using common.model;

namespace common.model
{
	public class MGymDriver : MBuilding
	{
		public const int 	VALUE_ADAPTER	= 10000;
		public const int TIME_ADAPTER = 230;


		public override int getUpgradeCost()
		{
			return	 Mathf.FloorToInt(Mathf.Pow(getMaxLevel(), ((Level + 1) *2 ) /(float)getMaxLevel())  * VALUE_ADAPTER);

		}
		
		public override int getUpgradeTime()
		{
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
			dic.Add("component", Translate.l("building.training.description"));
			return Translate.l("garage.notification.upgraded", dic, true);
		}
		public override string getTranslationKey()
		{
			return "building.training.description";
		}
		public override MBuilding.BuildingType getType()
		{
			return MBuilding.BuildingType.QRGymDrivers;
			
		}
		
		public int getMaxDriverLevel()
		{
			// Levels 1–5 map to 3, 6, 10, 14 and 20; any other value gets 3.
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
