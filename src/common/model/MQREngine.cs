/*
 * Engine part: adds a power skill to the base weight skill and turns them into the engine's share
 * of top speed and acceleration, from power, and of reliability, from weight, plus the regulation
 * factors that MQRCar applies to those shares.
 */
using System;

namespace common.model
{
	/// <summary>
	/// MQR motor
	/// Changing this we can all Components skill
	/// </summary>
	public class MQREngine : MQRComponent
	{
		public const float MIN_POWER = 100f;
		public const float MAX_POWER = 1000f;
		public const float POWER_VALUE_ADAPTER = 3000f;
		public const float WEIGHT_VALUE_ADAPTER = 1500f;
		public const float POWER_TIME_ADAPTER = 12f;
		public const float WEIGHT_TIME_ADAPTER = 8f;
		
		public MQREngine():base(){
			addSkill(new MSkill("power", 1, String.Empty));
			Name = "Engine";
		}
		
		public new MQREngine Clone(){
			return (MQREngine)base.Clone();
		}
		
		/// <summary>
		/// Applies the base weight bonus first, then adds c's ImproveData.Power to the power level.
		/// </summary>
		protected override MQRComponent copyImproveData( MQRComponent c )
		{
			base.copyImproveData(c);
			MSkill sk = getSkillByName("power");
			if (sk != null && c.ImproveData != null){
				sk.setLevel(sk.Level + c.ImproveData.Power);
			}
			return this;
		}
		
		public new CompType getType(){
			return CompType.Engine;
		}
		
		public float getMaxSpeed(float maxSpeed, float speedWeight){
			// Returns power / MAX_POWER of the span × weight passed in by MQRCar.
			return getSkillByName("power").getValue() * (maxSpeed*speedWeight/MQREngine.MAX_POWER);	
		}
		
		public float getMaxAcceleration(float maxAcc, float accWeight){
			return getSkillByName("power").getValue() * (maxAcc*accWeight/MQREngine.MAX_POWER);	
		}
		
		public float getReliability(float maxRel, float relWeight){
			return getWeight() * (maxRel*relWeight/MQRComponent.MAX_WEIGHT);	
		}
		
		//how much the engine power change the maxspeed/acc
		public float getSpeedFactor(float minRelCut, float cutRate){
			// Shrinks as power grows: power 500 gives (100 - 50 + 10) / 2 / 100 = 0.3, and power
			// 1000 gives 0.05.
			return (100-getSkillByName("power").getValue()*100/MAX_POWER+(minRelCut))/cutRate/100;
		}
		
		//how much the engine power change the maxspeed/acc
		public float getAccFactor(float minRelCut, float cutRate){
			cutRate = (cutRate != 0)? cutRate : 1;
			return (100-getSkillByName("power").getValue()*100/MAX_POWER+(minRelCut))/cutRate/100;
		}
		
		//how much the engine weight change the reliability
		public float getRelFactor(float minRelCut, float cutRate){
			cutRate = (cutRate != 0)? cutRate : 1;
			// Same shape as the power factors but from the weight skill against a maximum of 100,
			// e.g. weight 100 gives 0.05 and weight 10 gives 0.5.
			return (100-getWeight()*100/MQRTyre.MAX_WEIGHT+(minRelCut))/cutRate/100;
		}
	}
}
