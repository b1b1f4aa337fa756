/*
 * Models a named skill whose level, kept at 1 or above, sets a stored value by linear
 * interpolation between per-name bounds taken from the component classes. Changing the level
 * recomputes the value through setValue, which clamps it into those bounds. The name also picks
 * the adapters that scale the cost and time formulas, so it must be set before the level.
 */
using System;
using LitJson;

namespace common.model
{
	public class MSkill : ICloneable
	{
		public const float DEFAULT_LEVEL_COST = 1000;
		public const float DEFAULT_LEVEL_TIME = 3;
		
		public const float CUT_TIME = 2.2f;
		public const int MAX_LEVEL = 20;
		public const int MIN_LEVEL = 1;
		public const float TIME_POW_BASE = 3;
		[JsonMapper.Include]
		
		private double skill;
		[JsonMapper.Include]
		private int level;
		[JsonMapper.Include]
		private string name = string.Empty;
		[JsonMapper.Include]
		private string description = string.Empty;
		public MSkill ()
		{
		}
		
		/// <summary>
		/// Name goes first because setLevel reads it to pick the bounds; in the other order the
		/// empty name's 10–100 range would be used.
		/// </summary>
		public MSkill(string name, int level, string desc = "")
		{
			Name = name;
			Level = level;
			Description = desc;
		}
		
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		
		public MSkill Clone()
		{
			return (MSkill)this.MemberwiseClone();
		}

		public string Name {
			get{
				return name;
			}
			set {
				name = value;
			}
		} 
		
		private double Skill {
			get{
				return skill;
			}
			set {
				skill = value;
			}
		} 

		public int Level {
			get{
				return level;
			}
			set {
				setLevel(value);
			}
		}
		
		public string Description {
			get{
				return description;
			}
			set {
				description = value;
			}
		}
		
		public float getValue()
		{
			return float.Parse(Skill.ToString());
		}
		
		/// <summary>
		/// Clamps into the name's bounds; since setLevel clamps only the lower end, a level above
		/// MAX_LEVEL is stored but its value stays at the maximum.
		/// </summary>
		private MSkill setValue(float v)
		{
			if (v < getMinSkill())
				v = getMinSkill();
			else if (v > getMaxSkill())
				v = getMaxSkill();
			this.Skill = v;
			return this;
		}
		
		public MSkill setLevel(int v)
		{
			if (v < getMinLevel()) v = getMinLevel();
			this.level = v;
			setValue(getSkillFromLevel(v));
			return this;
		}
		
		public MSkill levelUp()
		{
			setLevel(Level+1);
			return this;
		}
		
		/// <summary>
		/// Linear in the level: with the default 10–100 range, level 5 gives 5·90/20 + 10 = 32.5
		/// and level 20 gives 100. Level 1 already sits one step above the minimum.
		/// </summary>
		public float getSkillFromLevel(int l)
		{
			return l * (getMaxSkill() - getMinSkill()) / getMaxLevel() + getMinSkill();
		}
		
		public float getLevelPercentage()
		{
			return (float)Level / (float)getMaxLevel();
		}
		
		public float getPercentage()
		{
			return getValue() / (getMaxSkill() - getMinSkill());
		}

		/// <summary>
		/// Raises 20 to level/20 and scales by the name's value adapter before flooring; level 10
		/// gives floor(4.47·adapter), level 20 gives floor(20·adapter).
		/// </summary>
		public float getCost(MQRComponent.CompType type)
		{
			return UnityEngine.Mathf.Floor(UnityEngine.Mathf.Pow(getMaxLevel(), (float)Level / (float)getMaxLevel()) * getValueAdapter(type));
		}
		
		/// <summary>
		/// Unlike getCost, floors the power before multiplying by the time adapter; level 5 gives
		/// floor(3^(5/2.2)) = floor(12.1) = 12 times the adapter.
		/// </summary>
		public float getTime(MQRComponent.CompType type)
		{
			return UnityEngine.Mathf.Floor(UnityEngine.Mathf.Pow(TIME_POW_BASE, (float)Level / CUT_TIME)) * getTimeAdapter(type);
		}

		/// <summary>
		/// "weight" and any unrecognised name pick by component type, with Chassis and any other
		/// type using the aerodynamic adapter; the other three names ignore the type.
		/// getTimeAdapter selects the same way.
		/// </summary>
		private float getValueAdapter(MQRComponent.CompType type)
		{
			switch (this.Name) {
				case "weight":
				default:
					switch (type) {
						case MQRComponent.CompType.Engine:
							return MQREngine.WEIGHT_VALUE_ADAPTER;
						case MQRComponent.CompType.Tyres:
							return MQRTyre.WEIGHT_VALUE_ADAPTER;
						case MQRComponent.CompType.Chassis:
						default:
							return MQRAerodynamic.WEIGHT_VALUE_ADAPTER;
					}
				case "canalizing":
					return MQRAerodynamic.CANALIZING_VALUE_ADAPTER;
				case "power":
					return MQREngine.POWER_VALUE_ADAPTER;
				case "grip":
					return MQRTyre.GRIP_VALUE_ADAPTER;
			}
		}
		
		private float getTimeAdapter(MQRComponent.CompType type)
		{
			switch (this.Name) {
				case "weight":
				default:
					switch (type) {
						case MQRComponent.CompType.Engine:
							return MQREngine.WEIGHT_TIME_ADAPTER;
						case MQRComponent.CompType.Tyres:
							return MQRTyre.WEIGHT_TIME_ADAPTER;
						case MQRComponent.CompType.Chassis:
						default:
							return MQRAerodynamic.WEIGHT_TIME_ADAPTER;
					}
				case "canalizing":
					return MQRAerodynamic.CANALIZING_TIME_ADAPTER;
				case "power":
					return MQREngine.POWER_TIME_ADAPTER;
				case "grip":
					return MQRTyre.GRIP_TIME_ADAPTER;
			}
		}
		
		public int getMaxLevel()
		{
			return MAX_LEVEL;
		}
		
		public int getMinLevel()
		{
			return MIN_LEVEL;
		}
		
		/// <summary>
		/// Unrecognised names, including the empty default, fall back to 10 here and 100 in
		/// getMaxSkill.
		/// </summary>
		public float getMinSkill()
		{
			switch (this.Name) {
				case "weight":
					return MQRComponent.MIN_WEIGHT;
				case "power":
					return MQREngine.MIN_POWER;
				case "canalizing":
					return MQRAerodynamic.MIN_CANALIZING;
				case "grip":
					return MQRTyre.MIN_GRIP;
			}
			return 10;
		}
		
		public float getMaxSkill()
		{
			switch (this.Name) {
				case "weight":
					return MQRComponent.MAX_WEIGHT;
				case "power":
					return MQREngine.MAX_POWER;
				case "canalizing":
					return MQRAerodynamic.MAX_CANALIZING;
				case "grip":
					return MQRTyre.MAX_GRIP;
			}
			return 100;
		}
	}
}
