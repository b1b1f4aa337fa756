/*
 * Base model for a car part: a name-keyed set of skills, a condition capped at 100, and
 * construction and repair timers that LitJson fills through the fields marked Include. Derived
 * values come from the skills: the level is the floored average of skill levels, repair cost and
 * time come from condition and level, and upgrade cost and time sum per-level skill costs between
 * an older part and this one. The engine and tyre parts each add one skill on top of the weight
 * skill created here. The copy methods move skill levels only between skills of the same name, so
 * both parts must share skill names.
 */
using System;
using System.Collections.Generic;

using LitJson;
using UnityEngine;

namespace common.model 
{
	/// <summary>
	/// MQR component.
	/// RCs are tho kind of main parts that compose a RC: Tyres, Aero, Engine
	/// </summary>
	public class MQRComponent : ICloneable
	{   
		public enum CompType {
			none, Engine, Tyres, Chassis
		}
		
		public const float MAX_TIME_REGEN = 6000f;
		public const float MAX_CONDITION = 100f;
		public const float POOR_CONDITION = 20f;
		public const float MIN_CONDITION = 0f;
		public const float MAX_REPAIR_STEP_COST = 300f;	
		public const float MIN_REPAIR_STEP_COST = 45f;	
		public const float BOOST_TIME_ADAPTER = 240f;	
		public const float BOOST_TIME_ADAPTER_REG = 400f;
		
		public const float MAX_WEIGHT = 100f;
		public const float MIN_WEIGHT = 10f;
		
		/* Client private data */
		[JsonMapper.Include]
		int local_id = -1;
		
		/* Model data */		
		[JsonMapper.Include]
		private int id = -1;
		
		[JsonMapper.Include]
		private string name;
		
		/// <summary>
		/// Not serialized by LitJson itself; the skills list property below stands in for it, and
		/// addSkill keeps names unique.
		/// </summary>
		Dictionary<string, MSkill> _skills = new Dictionary<string, MSkill>();
				
		[JsonMapper.Include]
		float condition = 85.0f;
		
		[JsonMapper.Include]
		int deltaTime; // in sec, time to change component in process
		[JsonMapper.Include]
		int duration; // in sec, total time of construction
		[JsonMapper.Include]
		int deltaTimeReg; // in sec, time to repair component in process
		[JsonMapper.Include]
		int durationReg; // in sec, total time of repair
		[JsonMapper.Include]
		MImproveData improveData; // component improve data
		
		/// <summary>
		/// Not read by getMaxLevel, which averages the skills' own maximum levels instead.
		/// </summary>
		int maxLevel = 20;
		
		public MQRComponent(){
			addSkill(new MSkill("weight", 1, String.Empty));
		}
		
		object ICloneable.Clone(){
			return this.Clone();
		}
		
		public MQRComponent Clone(){
			// MemberwiseClone would share the skill dictionary, so the clone gets a new one
			// holding cloned skills; improveData and other references stay shared.
			MQRComponent rcnew = (MQRComponent)this.MemberwiseClone();
			Dictionary<string, MSkill> newSk = new Dictionary<string, MSkill>();
			rcnew.setSkills(newSk);
			foreach (KeyValuePair<string, MSkill> sk in getSkills()){
				rcnew.addSkill(sk.Value.Clone());
			}
			return rcnew;	
		}
		
		public int Local_id
		{
			get{ return local_id; }
			set{ local_id = value; }
		}
		
		public int Id
		{
			get{ return id; }
			set{ id = value; }
		}
		
		public string Name
		{
			get{ return name; }
			set{ name = value; }
	    }
		
		public Dictionary<string, MSkill> Skills
		{
			get{ return _skills; }
			set{ _skills = value; }
		}
		
		//WORKAROUND for LITJSON
		[JsonMapper.Include]
		List<MSkill> skills
		{
			// Builds a new list on each read, so changing the returned list leaves the dictionary
			// untouched.
			get{ 
				List<MSkill> sk = new List<MSkill>();
				foreach (KeyValuePair<string, MSkill> pair in Skills){
					sk.Add(pair.Value);
				}
				return sk; 
			}
			set{
				// Merges into the existing dictionary through addSkill, replacing same-named
				// skills such as the constructor's weight skill and keeping the rest.
				foreach (MSkill sk in value){
					addSkill(sk);
				}
			}
		}
		
		public float Condition
		{
			get{ return condition; }
			set{ condition = value; }
		}
		
		public int MaxLevel
		{
			get{ return maxLevel; }
			set{ maxLevel = value; }
		}
		
		public int DeltaTime
		{
			get{ return deltaTime; }
			set{ deltaTime = value; }
		}
		
		public int Duration
		{
			get{ return duration; }
			set{ duration = value; }
		}
		
		public int DeltaTimeReg
		{
			get{ return deltaTimeReg; }
			set{ deltaTimeReg = value; }
		}
		
		public int DurationReg
		{
			get{ return durationReg; }
			set{ durationReg = value; }
		}
		
		public MImproveData ImproveData
		{
			get{ return improveData; }
			set{ improveData = value; }
		}
		
		/// <summary>
		/// Compares the exact runtime type, so a call through an MQRComponent reference gives the
		/// same answer as the derived getType methods, which hide this one rather than override it;
		/// any other class gives none.
		/// </summary>
		public CompType getType(){
			if (this.GetType() == typeof(MQRAerodynamic))
				return CompType.Chassis;
			else if (this.GetType() == typeof(MQREngine))
				return CompType.Engine;
			else if (this.GetType() == typeof(MQRTyre))
				return CompType.Tyres;
			return CompType.none;
		}
		
		public int getLevel(){
			// Floored mean of skill levels, e.g. levels 2 and 5 give 3.
			float sum = 0;
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				sum += pair.Value.Level;
			}
			sum /= getSkills().Count;
			return (int)Math.Floor( sum );
		}
		
		public int getMaxLevel(){
			// Averages each skill's own maximum, not the maxLevel field.
			float sum = 0;
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				sum += pair.Value.getMaxLevel();
			}
			sum /= getSkills().Count;
			return (int)Math.Floor( sum );
		}
		
		public int getLocal_id() {
			return local_id;
		}
		
		public MQRComponent setLocal_id(int local_id) {
			this.local_id = local_id;
			return this;
		}
		
		public Dictionary<string, MSkill> getSkills(){
			return Skills;
		}
		
		public MQRComponent setSkills(Dictionary<string, MSkill> skills){
			this.Skills = skills;
			return this;
		}
		
		public MQRComponent addSkill(MSkill sk){
			// Removes then re-adds, so a new skill replaces any old one of the same name.
			if (getSkills().ContainsKey(sk.Name)){
				getSkills().Remove(sk.Name);
			}
			getSkills().Add(sk.Name, sk);
			return this;
		}
		
		public MQRComponent setSkillLevel(string name, int level){
			// Unknown names are ignored.
			MSkill sk = getSkillByName(name);
			if (sk != null){
				sk.setLevel(level);
			}
			return this;
		}
		
		public float getWeight(){
			// Requires a weight skill, which the constructor adds.
			return getSkillByName("weight").getValue();
		}
		
		public bool isPoorCondition()
		{
			return Condition <= POOR_CONDITION;
		}
		
		public bool isMaxCondition()
		{
			return Condition >= MAX_CONDITION;
		}
		
		public float getConditionPerc()
		{
			return Condition/100f;
		}
		
		public MQRComponent setCondition( float condition )
		{
			// Caps at MAX_CONDITION only; values below MIN_CONDITION are stored as given.
			if( condition > MAX_CONDITION )
				condition = MAX_CONDITION;
			this.condition = condition;
			return this;
		}
		
		public bool skillExists(string name){
			return getSkillByName(name) != null;
		}
		
		public MSkill getSkillByName(string name){
			if (getSkills().ContainsKey(name)){
				return getSkills()[name];	
			}
			return null;
		}
		
		public int getRepairCost()
		{
			// Level 1 charges a flat 45 per missing condition point, e.g. condition 85 costs 45 ×
			// 15 = 675; higher levels use log base getMaxLevel of the level times 300, e.g. level
			// 4 of 16 at condition 85 gives 0.5 × 300 × 15 = 2250.
			if( getLevel() == 1 )
				return Mathf.FloorToInt( MIN_REPAIR_STEP_COST * (MAX_CONDITION-Condition) );
			return Mathf.FloorToInt( Mathf.Log(getLevel(),getMaxLevel()) * MAX_REPAIR_STEP_COST * (MAX_CONDITION-Condition) );
		}
		
		/* Unit: minute */
		public int getRepairSkipCost(){
			// Seconds from getRepairTime divided by BOOST_TIME_ADAPTER_REG, rounded and raised by
			// one, e.g. condition 85 gives 900 s and round(2.25) + 1 = 3.
			if (Condition == MAX_CONDITION)
				return 0;
			return Mathf.RoundToInt(getRepairTime() / MQRComponent.BOOST_TIME_ADAPTER_REG) + 1;
		}
		
		/* Unit: second */
		public int getRepairTime(){
			// Linear in condition: 100 gives 0 s, 85 gives 900 s and 0 gives MAX_TIME_REGEN, 6000
			// s.
			return Mathf.FloorToInt( -60 * Condition + MAX_TIME_REGEN );
		}
		
		public int getUpgradeCost( MQRComponent previousComponent ){
			float cost = 0;
			// An identical part, same type and same skill levels, costs nothing.
			if (!sameComponent(previousComponent)){
				if (getType() == previousComponent.getType()){
					foreach (KeyValuePair<string, MSkill> pair in getSkills()){
						// For each skill, sums getCost at every level from the previous level + 1
						// up to this part's level, e.g. 3 to 5 charges levels 4 and 5; a lower new
						// level adds nothing. previousComponent must hold every skill name this
						// part has.
						MSkill prevSkill = previousComponent.getSkillByName(pair.Value.Name).Clone();
						int prevLevel = prevSkill.Level + 1;
						for (int i = prevLevel; i <= pair.Value.Level; i++){
							prevSkill.setLevel(i);
							cost += prevSkill.getCost(getType());
						} 
					}
				} else {
					// A cross-type swap costs the most an int holds so it can't be afforded.
					return int.MaxValue;
				}
			}
			return Mathf.FloorToInt(cost);
		}
		
		public int getUpgradeTime( MQRComponent previousComponent ){
			float time = 0;
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				// Same per-level walk as getUpgradeCost, but with no type or identity check.
				MSkill prevSkill = previousComponent.getSkillByName(pair.Value.Name).Clone();
				int prevLevel = prevSkill.Level + 1;
				for (int i = prevLevel; i <= pair.Value.Level; i++){
					prevSkill.setLevel(i);
					time += prevSkill.getTime(getType());
				} 
			}
			 
			return Mathf.FloorToInt(time);
		}
		
		public int getUpgradeSkipCost(){
			// Asks the mechanic for this part's type; while it is upgrading, remaining time /
			// BOOST_TIME_ADAPTER is rounded and raised by one, e.g. 720 gives 3 + 1 = 4.
			MMechanic m = ChiefMechanic.getInstance().getMechanicByType(getType());
			if (m.isUpgrading())
				return Mathf.RoundToInt(m.getTimeToCompleteWorking() / MQRComponent.BOOST_TIME_ADAPTER) + 1;
			return 0;
		}
		
		public MQRComponent repairConditionPerc( float perc )
		{
			// Sets rather than adds: perc 0.5 makes the condition 50, and setCondition caps it at
			// 100.
			setCondition(perc*100f);
			return this;
		}
		
		public MQRComponent setMaxCondition(){
			condition = MAX_CONDITION;
			return this;
		}
		
		public static int mapRegUIToValue( float input )
		{
			// Maps a 0..1 UI value to -50..50, truncating toward zero, e.g. 0.257 gives -24.3,
			// stored as -24; mapRegValueToUi maps -24 back to 0.26.
			int mapped = (int)(input * 100 - 50);
			return mapped;
		}
		
		public static float mapRegValueToUi( int input )
		{
			float mapped = input + 50;
			return mapped/100f;
		}
	
		public bool sameComponent( MQRComponent c ){
			bool same = getType() == c.getType();			
			return same && sameSkill (c);	
		}
		
		/// <summary>
		/// Checks only this part's skills, so skills found only in c are ignored, and c must hold
		/// each of them.
		/// </summary>
		public bool sameSkill( MQRComponent c ){
			bool same = true;
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				if (pair.Value.Level != c.getSkillByName(pair.Value.Name).Level){
					same = false;
					break;
				}	
			}
			return same;
		}
		
		/// <summary>
		/// Copies name, id, condition and skill levels; timers, local id and improveData stay
		/// unchanged.
		/// </summary>
		public MQRComponent copyFrom( MQRComponent c ){
			Name = c.Name;
			Id = c.Id;
			Condition = c.Condition;
			copySkills(c);
			return this;
		}
		
		public MQRComponent copyFromWithImproveData( MQRComponent c )
		{
			copyFrom(c);
			copyImproveData(c);
			return this;
		}
		
		/// <summary>
		/// Like copyFrom but keeps this part's condition.
		/// </summary>
		public MQRComponent upgradeFrom( MQRComponent c ){
			Name = c.Name;
			Id = c.Id;
			copySkills(c);
			return this;
		}
		
		public MQRComponent copySkills( MQRComponent c ){
			// Changes levels only, never which skills exist.
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				pair.Value.setLevel(c.getSkillByName(pair.Value.Name).Level);
			}
			return this;
		}
		
		protected virtual MQRComponent copyImproveData( MQRComponent c )
		{
			// Adds the bonus from c's ImproveData, not this part's, to the weight level; derived
			// parts add their own skill bonus after this.
			MSkill sk = getSkillByName("weight");
			if (sk != null && c.ImproveData != null){
				sk.setLevel(sk.Level + c.ImproveData.Weight);
			}
			return this;
		}
		
		private bool isAllSkillsAtSameLevel()
		{
			int skLevel = 0;
			bool isFirst = true;
			bool same = true;
			// True when every level matches the first one; an empty dictionary also counts as the
			// same.
			foreach (KeyValuePair<string, MSkill> pair in getSkills()){
				if (isFirst == true){
					isFirst = false;
					skLevel = pair.Value.Level;
				} else if (skLevel != pair.Value.Level && same == true){
					same = false;
					break;
				}
			}
			return same;
		}
		
		public MQRComponent upgradeSimple()
		{
			// Target is one above the current floored average.
			int nextLev = getLevel()+1;

			if( isAllSkillsAtSameLevel() ){
				// With equal levels, each round raises every skill until the average reaches the
				// target.
				do{
					foreach (KeyValuePair<string, MSkill> pair in getSkills()){
					pair.Value.levelUp();
					}
				}while (getLevel()<nextLev);
				
			}else{
				// Otherwise only the lowest skill, the first found in enumeration order among
				// ties, is raised repeatedly until the average reaches the target.
				MSkill minSk = null;
				foreach (KeyValuePair<string, MSkill> pair in getSkills()){
					if (minSk == null || minSk.Level > pair.Value.Level){
						minSk = pair.Value;
					}
				}
				do{
					minSk.levelUp();
				}while (getLevel()<nextLev);
			}
			return this;
		}
	}
}
