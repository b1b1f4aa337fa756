/*
 * Tyre part: adds a grip skill to the base weight skill, and its reliability share comes from grip
 * alone.
 */
using System;

namespace common.model
{
	/// <summary>
	/// MQR grip.
	/// It weights more than others in calculating Reliability
	/// </summary>
	public class MQRTyre : MQRComponent
	{
		public const float MIN_GRIP = 10f;
		public const float MAX_GRIP = 100f;
		public const float GRIP_VALUE_ADAPTER = 2000f;
		public const float WEIGHT_VALUE_ADAPTER = 1000f;
		public const float GRIP_TIME_ADAPTER = 7f;
		public const float WEIGHT_TIME_ADAPTER = 5f;
		
		public MQRTyre() : base()
		{
			addSkill(new MSkill("grip", 1, String.Empty));
			Name = "Tyres";
		}
		
		public new MQRTyre Clone(){
			return (MQRTyre)base.Clone();
		}
		
		/// <summary>
		/// Adds c's ImproveData.Grip to the grip level after the base weight bonus.
		/// </summary>
		protected override MQRComponent copyImproveData( MQRComponent c )
		{
			base.copyImproveData(c);
			MSkill sk = getSkillByName("grip");
			if (sk != null && c.ImproveData != null){
				sk.setLevel(sk.Level + c.ImproveData.Grip);
			}
			return this;
		}
		public new CompType getType(){
			return CompType.Tyres;
		}		
		public float getReliability(float maxRel, float relWeight){
			// Grip value × maxRel × relWeight / 100; MQRCar passes 100 and 0.5, so grip 60 adds
			// 30.
			return getSkillByName("grip").getValue() * (maxRel*relWeight/MQRComponent.MAX_WEIGHT);	
		}
	}
}
