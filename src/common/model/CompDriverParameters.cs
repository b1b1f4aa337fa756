using System.Collections.Generic;
using UnityEngine;

namespace common.model {
	/// <summary>
	/// Per-school driver figures: skill caps (skills run 0-100), hiring price and time by driver
	/// level, the hiring skip price, and the school's driver material and sprite names.
	/// </summary>
	public static class CompDriverParameters {
		public const float SKILL_MIN = 10f;
		public const float SKILL_MAX = 100f;
		public const float SKILL_OTHER = 80f;
		public const float SKILL_BALANCED = 85f;

		public const int MAX_DRIVER_LEVEL = 20;
		public const int HIRING_VALUE_ADAPTER = 5000;
		public const int HIRING_TIME_ADAPTER = 600;

		static Dictionary<MDriver.Schools, Material> materials = new Dictionary<MDriver.Schools, Material>();

		/// <summary>
		/// Tiger (the starting school) is balanced; each later school reaches 100 in its own skill:
		/// Dragon curves, Eagle straights, Jaguar overtaking, and 80 in the other two.
		/// </summary>
		public static float getMaxSkillBySchool(MDriver.Schools school, MDriver.Skills skill) {
			switch (school) {
				case MDriver.Schools.Dragon:
					return skill == MDriver.Skills.curveAbility ? SKILL_MAX : SKILL_OTHER;
				case MDriver.Schools.Eagle:
					return skill == MDriver.Skills.straightAbility ? SKILL_MAX : SKILL_OTHER;
				case MDriver.Schools.Jaguar:
					return skill == MDriver.Skills.overtackingAbility ? SKILL_MAX : SKILL_OTHER;
				case MDriver.Schools.Tiger:
				default:
					return SKILL_BALANCED;
			}
		}

		/// <summary>
		/// The same floor for every school and skill, below any level-1 value.
		/// </summary>
		public static float getMinSkillBySchool(MDriver.Schools school, MDriver.Skills skill) {
			return SKILL_MIN;
		}

		/// <summary>
		/// T-dollars, growing like the other prices: 20^(level/20) * 5000 (6745 at level 2,
		/// 100000 at level 20).
		/// </summary>
		public static int getDriverHiringPrice(int driverLevel) {
			return Mathf.FloorToInt(Mathf.Pow(MAX_DRIVER_LEVEL, driverLevel / (float)MAX_DRIVER_LEVEL) * HIRING_VALUE_ADAPTER);
		}

		/// <summary>
		/// Seconds of the talent scout's search: 20^(level/20) * 600 (809 at level 2, 12000 at
		/// level 20).
		/// </summary>
		public static float getDriverHiringTime(int driverLevel) {
			return Mathf.Floor(Mathf.Pow(MAX_DRIVER_LEVEL, driverLevel / (float)MAX_DRIVER_LEVEL) * HIRING_TIME_ADAPTER);
		}

		/// <summary>
		/// Credits to end the running search now: one per MDriver.BOOST_TIME_ADAPTER seconds left,
		/// plus one; 0 when the scout is not searching.
		/// </summary>
		public static int getDriverHiringSkipPrice() {
			MTalentScout scout = MTalentScout.getInstance();
			if (scout.isWorking())
				return Mathf.RoundToInt(scout.getTimeToCompleteWorking() / MDriver.BOOST_TIME_ADAPTER) + 1;
			return 0;
		}

		/// <summary>
		/// Resources material "Materials/driver_&lt;school&gt;", loaded once per school.
		/// </summary>
		public static Material getDriverMaterialBySchool(MDriver.Schools school) {
			Material m;
			if (!materials.TryGetValue(school, out m) || m == null) {
				m = Resources.Load<Material>("Materials/driver_" + school.ToString().ToLower());
				materials[school] = m;
			}
			return m;
		}

		/// <summary>
		/// Atlas sprite "driver_&lt;school&gt;", or "driver_&lt;school&gt;_small" for the small one.
		/// </summary>
		public static string getDriverImageSpriteName(MDriver.Schools school, bool small) {
			return "driver_" + school.ToString().ToLower() + (small ? "_small" : string.Empty);
		}
	}
}
