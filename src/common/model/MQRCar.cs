/*
 * Models a whole car as three parts (aero, engine and tyres) and turns their skill values into the
 * car's weight, top speed, acceleration and reliability, each on a range set by the public static
 * tuning constants. The four base stats are computed lazily and cached in the curr fields, so
 * after changing parts or skills a caller must call resetSkills before reading them again. The
 * regulation integers adjust track speed, track acceleration and reliability through
 * getAvgSpeedTrack, getAvgAccTrack and getReliabilityConf, which recompute on every call.
 * Condition, repair cost and repair time are averages over the three parts, and the livery is
 * mirrored into PlayerPrefs.
 */
using System;
using System.Linq;
using System.Text;

using LitJson;
using UnityEngine;
using common;
using common.model;


namespace common.model
{
	public class MQRCar : ICloneable {
	
		/// <summary>
		/// Shared by every car instance and read or written only through the static liveries
		/// property.
		/// </summary>
		static MCarLivery[] _liveries = null;    	
		MQRAerodynamic aero; 
		MQREngine engine;
		MQRTyre tyre;
		/// <summary>
		/// Filled lazily by the CurrentLivery getter; assign through the property so PlayerPrefs
		/// stays in step.
		/// </summary>
		MCarLivery currentLivery;
		
		/// <summary>
		/// MIN_REL, MIN_WEIGHT and BEH_CALM have no initializer, so they start at 0 and the Perc
		/// divisors below reduce to MAX_REL and MAX_WEIGHT.
		/// </summary>
		public static float MIN_REL;
		
		public static float MIN_WEIGHT;
		public static float MAX_WEIGHT = 100;
		
		public static float BEH_CALM;
		public static float BEH_CURVES = 2;
		public static float BEH_STRAIGHT = 3;
		public static float BEH_OVERTAKING = 4;
		
		public static float MIN_SPEED = 30;
		public static float MAX_SPEED = 115;
		
		public static float MIN_ACC = 5;
		public static float MAX_ACC = 14;
		
		public static float MAX_REL = 100;
		
		
		/// <summary>
		/// Each group of three CONTRIB weights sums to 1; getTotalWeight, getMaxSpeed,
		/// getMaxAcceleration and getReliability each use one group.
		/// </summary>
		public static float ENGINE_WEIGHT_CONTRIB = 0.3f;
		public static float AERO_WEIGHT_CONTRIB = 0.5f;
		public static float TYRES_WEIGHT_CONTRIB = 0.2f;
		
		public static float ENGINE_SPEED_CONTRIB = 0.7f;
		public static float AERO_SPEED_CONTRIB = 0.2f;
		public static float WEIGHT_SPEED_CONTRIB = 0.1f;
		
		public static float ENGINE_ACC_CONTRIB = 0.3f;
		public static float AERO_ACC_CONTRIB = 0.6f;
		public static float WEIGHT_ACC_CONTRIB = 0.1f;
		
		public static float ENGINE_REL_CONTRIB = 0.25f;
		public static float AERO_REL_CONTRIB = 0.25f;
		public static float TYRES_REL_CONTRIB = 0.5f;
		
		/// <summary>
		/// Passed to the parts' factor methods; the regulation value is divided by MAX_ENGINE_CONF
		/// or MAX_AERO_CONF, so a regulation of ±50 applies the whole factor.
		/// </summary>
		public static float MIN_REL_CUT_COMPONENT = 10;
		public static float REL_CUT_RATE = 2;
		public static float MAX_ENGINE_CONF = 50;
		public static float MAX_AERO_CONF = 50;
		
		public static float ACC_AVG_CONTRIB = 0.7f;
		public static float DRIVER_SKILLS_CONTRIB = 0.3f;
		
		public static float MAX_DRIVER_SKILLS = 100;
		
		public static float BEH_NORMAL = 1;
		
		//how much time percenage can be deltaPushed/gained/returned
		public static float MAX_PUSH_RATE = 0.15f;
		
		/// <summary>
		/// Set through the set..._regulation methods; mapRegUIToValue yields values from -50 to 50
		/// for a 0..1 UI value.
		/// </summary>
		int aero_regulation;
		int engine_regulation;
		int tyre_regulation;
		int driver_behavior;
		
		/// <summary>
		/// Cached base stats where 0 means not yet computed, so a stat that really evaluates to 0
		/// is recomputed on each call; only resetSkills clears them.
		/// </summary>
		float currTotalWeight;
		float currMaxSpeed;
		float currMaxAcceleration;
		float currReliability;
				
		/// <summary>
		/// Starts with new parts whose skills are at their constructor defaults; the livery stays
		/// null until CurrentLivery is first read.
		/// </summary>
		public MQRCar(){
			engine = new MQREngine();
			tyre = new MQRTyre();
			aero = new MQRAerodynamic();
		}
		
		public static MCarLivery[] liveries{
			get { 
				return _liveries; 
			}
			set{
				_liveries = value;
			}
		}
		
		/// <summary>
		/// Does not chain to the parameterless constructor: copyFrom assigns cloned parts and the
		/// livery, while regulations, behavior and cached stats keep their default 0.
		/// </summary>
		public MQRCar(MQRCar otherCar)
		{
			copyFrom(otherCar);
		}
		
		object ICloneable.Clone(){
			return this.Clone();
		}
		
		public MQRCar Clone(){
			// MemberwiseClone carries over regulations, behavior and the cached stats; copyFrom
			// then replaces the shared part references with clones so changes to one car's parts
			// leave the other's alone.
			MQRCar rcnew = (MQRCar)this.MemberwiseClone();
			rcnew.copyFrom(this);
			return rcnew;	
		}
		
		/// <summary>
		/// Reading c.CurrentLivery may first build it from PlayerPrefs, and assigning through the
		/// setter writes it back, so copying a car touches stored preferences.
		/// </summary>
		public MQRCar copyFrom(MQRCar c){
			engine = c.engine.Clone();
			aero = c.aero.Clone();
			tyre = c.tyre.Clone();
			CurrentLivery = c.CurrentLivery;

			CopySkillFrom( c );
			return this;
		}

		public MQRCar CopySkillFrom( MQRCar c ){
			// Walks every CompType except none and copies skill levels part to part via
			// getComponentByType; c's parts must hold every skill name that this car's matching
			// parts have.
			foreach (MQRComponent.CompType compType in Enum.GetValues(typeof(MQRComponent.CompType))){
				if (compType != MQRComponent.CompType.none) {
					getComponentByType(compType).copySkills(c.getComponentByType(compType));
				}
			}
			return this;
		}
		
		public MQRAerodynamic Aero
		{
			get{ return aero; }
			set{ aero = value; }
		}
	
		public MQREngine Engine
		{
			get{ return engine; }
			set{ engine = value; }
		}
		
		public MQRTyre Tyre
		{
			get{ return tyre; }
			set{ tyre = value; }
		}
		
		public MCarLivery CurrentLivery
		{
			// With no livery set, builds one from the saved PlayerPrefs keys, using -1 for any key
			// never stored.
			get {
				if( currentLivery == null ) {
					currentLivery = new MCarLivery();
					currentLivery.id = PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryId, -1);
					currentLivery.selectedColorIndex = PlayerPrefs.GetInt( CurrentUserParameters.ppUserLiveryColor, -1 );
					currentLivery.model = PlayerPrefs.GetInt( CurrentUserParameters.ppUserLiveryModel, -1 );
					currentLivery.texture = PlayerPrefs.GetInt( CurrentUserParameters.ppUserLiveryTexture, -1 );
				}
				return currentLivery;
			}
			set{ 
				currentLivery = value;
				// A null assignment clears the field but leaves PlayerPrefs alone, so the next
				// read rebuilds the livery from the stored values.
				if( currentLivery != null ) {
					// Takes only the palette from the livery LiveryManager knows under the same
					// id, if any; the other fields keep the assigned values.
					MCarLivery localLivery = LiveryManager.getLiveryById( currentLivery.id );
					if( localLivery != null ){
						currentLivery.palette = localLivery.palette;
					}
					PlayerPrefs.SetInt(CurrentUserParameters.ppUserLiveryId, currentLivery.id);
					PlayerPrefs.SetInt(CurrentUserParameters.ppUserLiveryColor, currentLivery.selectedColorIndex);
					PlayerPrefs.SetInt(CurrentUserParameters.ppUserLiveryModel, currentLivery.model);
					PlayerPrefs.SetInt(CurrentUserParameters.ppUserLiveryTexture, currentLivery.texture);
					PlayerPrefs.Save();
				}
			}
		}
		
		/// <summary>
		/// Writes the chosen part ids, livery id and color index, plus the current driver id from
		/// MTalentScout, as one JSON object.
		/// </summary>
		public string getClistJson(){
			StringBuilder sb = new StringBuilder();
			JsonWriter writer = new JsonWriter(sb);
			writer.WriteObjectStart();	
				writer.WritePropertyName( "aero_id" );
				writer.Write( aero.Id );
				writer.WritePropertyName( "engine_id" );
				writer.Write( engine.Id );
				writer.WritePropertyName( "tyres_id" );
				writer.Write( tyre.Id );
				writer.WritePropertyName( "livery_id" );
				writer.Write( CurrentLivery.id );
				writer.WritePropertyName( "color_id" );
				writer.Write( CurrentLivery.GetSelectedColorIndex() );
				writer.WritePropertyName( "driver_id" );
				writer.Write( MTalentScout.getInstance().getDriver().Id );
			writer.WriteObjectEnd();
			return sb.ToString();
		}
		
		/// <summary>
		/// Writes the three regulation values and the driver behavior as integers in one JSON
		/// object.
		/// </summary>
		public string getRegJson(){
			StringBuilder sb = new StringBuilder();
			JsonWriter writer = new JsonWriter(sb);
			writer.WriteObjectStart();	
				writer.WritePropertyName( "aerodynamic_reg" );
				writer.Write( aero_regulation );
				writer.WritePropertyName( "engine_reg" );
				writer.Write( engine_regulation );
				writer.WritePropertyName( "tyres_reg" );
				writer.Write( tyre_regulation );
				writer.WritePropertyName( "driver_beh" );
				writer.Write( driver_behavior );
			writer.WriteObjectEnd();
			return sb.ToString();
		}
		
		/// <summary>
		/// Chassis maps to the aero part; none or any other value gives null.
		/// </summary>
		public MQRComponent getComponentByType(MQRComponent.CompType type){
			switch (type) {
				case MQRComponent.CompType.Chassis :
					return getAero();
				case MQRComponent.CompType.Engine :
					return getEngine();
				case MQRComponent.CompType.Tyres :
					return getTyre();
				default :
					return null;
			}
		}
		
		/// <summary>
		/// Call after changing parts, skills or the CONTRIB constants so the next getter recomputes
		/// each stat.
		/// </summary>
		public void resetSkills(){
			currTotalWeight = 0;
			currMaxSpeed = 0;
			currMaxAcceleration = 0;
			currReliability = 0;
		}
		
		public float getTotalWeight(){
			if (currTotalWeight != 0){
				return currTotalWeight;
			}
			  
			// Weighted mix of each part's weight value; with the default constants aero 60, engine
			// 40 and tyres 20 give 30 + 12 + 4 = 46, then capped at MAX_WEIGHT.
			currTotalWeight = aero.getWeight()*AERO_WEIGHT_CONTRIB + 
			                  engine.getWeight()*ENGINE_WEIGHT_CONTRIB + 
			                  tyre.getWeight()*TYRES_WEIGHT_CONTRIB;

			currTotalWeight = Mathf.Min(currTotalWeight, MAX_WEIGHT);
			return currTotalWeight;
		}
		
		public float getTotalWeightPerc(){
			// The weight itself is not reduced by MIN_WEIGHT, so with MIN_WEIGHT at 0 a weight of
			// 46 gives 0.46.
			return getTotalWeight() / (MAX_WEIGHT-MIN_WEIGHT);	
		}
		
		/// <summary>
		/// The four Display getters scale their Perc value to a percentage.
		/// </summary>
		public float getMaxSpeedDisplay(){
			return getMaxSpeedPerc() * 100;	
		}
		
		public float getMaxAccelerationDisplay(){
			return getMaxAccelerationPerc() * 100;	
		}
		
		public float getReliabilityDisplay(){
			return getReliabilityPerc() * 100;	
		}
		
		public float getTotalWeightDisplay(){
			return getTotalWeightPerc() * 100;	
		}
		
		public float getMaxSpeed(){
			if (currMaxSpeed != 0){
				return currMaxSpeed;
			}
			// maxRunge is the 85-unit span above MIN_SPEED and each part adds its share of it,
			// e.g. engine power 500 adds 500 × 85 × 0.7 / 1000 = 29.75 and weight 46 adds 46 × 0.1
			// × 85 / 100 = 3.91.
			float maxRunge = MAX_SPEED - MIN_SPEED;
			currMaxSpeed = MIN_SPEED +
							engine.getMaxSpeed(maxRunge, ENGINE_SPEED_CONTRIB) +
			                aero.getMaxSpeed(maxRunge, AERO_SPEED_CONTRIB) +
			                getTotalWeight()*WEIGHT_SPEED_CONTRIB * maxRunge/ MAX_WEIGHT;

			// Only the top is clamped.
			currMaxSpeed = Mathf.Min(currMaxSpeed, MAX_SPEED);
			return currMaxSpeed;// between range MIN_SPEED - MAX_SPEED
		}
		
		public float getMaxSpeedPerc(){
			// Maps the speed onto 0..1 across the 30 to 115 span, e.g. 72.5 gives 0.5.
			return (getMaxSpeed() - MIN_SPEED)/(MAX_SPEED-MIN_SPEED);	
		}
		
		public float getMaxAcceleration(){
			if (currMaxAcceleration != 0){
				return currMaxAcceleration;
			}
			// Same scheme as getMaxSpeed over the 9-unit span from MIN_ACC to MAX_ACC, e.g. engine
			// power 500 adds 500 × 9 × 0.3 / 1000 = 1.35.
			float maxRunge = MAX_ACC - MIN_ACC;
			currMaxAcceleration = MIN_ACC +
								engine.getMaxAcceleration(maxRunge, ENGINE_ACC_CONTRIB) +
			                	aero.getMaxAcceleration(maxRunge, AERO_ACC_CONTRIB) +
			                	getTotalWeight()*WEIGHT_ACC_CONTRIB* maxRunge/ MAX_WEIGHT;

			currMaxAcceleration = Mathf.Min(currMaxAcceleration, MAX_ACC);
			return currMaxAcceleration;// between range MIN_ACC - MAX_ACC
		}
		
		public float getMaxAccelerationPerc(){
			return (getMaxAcceleration() - MIN_ACC)/(MAX_ACC-MIN_ACC);	
		}
		
		public float getReliability(){
			if (currReliability != 0){
				return currReliability;
			}
			// Engine reliability comes from its weight skill and tyre reliability from grip,
			// weighted 0.25, 0.25 and 0.5 against MAX_REL 100; the sum is capped at MAX_REL.
			currReliability = engine.getReliability(MAX_REL, ENGINE_REL_CONTRIB) +
									aero.getReliability(MAX_REL, AERO_REL_CONTRIB) +
									tyre.getReliability(MAX_REL, TYRES_REL_CONTRIB);
			currReliability = Mathf.Min(currReliability, MAX_REL);
			return currReliability; //between range MIN_REL - MAX_REL
		}
		
		public float getReliabilityPerc(){
			// With MIN_REL at 0 this is reliability / 100.
			return getReliability() / (MAX_REL-MIN_REL);	
		}
		
		/// <summary>
		/// Same mapping as getMaxSpeedPerc, applied to the regulated track speed.
		/// </summary>
		public float getAvgSpeedTrackPerc(float bendsPerc){
			return (getAvgSpeedTrack(bendsPerc) - MIN_SPEED)/(MAX_SPEED-MIN_SPEED);	
		}
		
		/// <summary>
		/// Not cached. bendsPerc is the share of bends from 0 to 100: the engine bonus scales with
		/// the straight share (100 - bendsPerc) / 100, while the aero term ignores bends.
		/// </summary>
		public float getAvgSpeedTrack(float bendsPerc){
			float maxRunge = MAX_SPEED - MIN_SPEED;
			// Engine term times 1 + engine_regulation × speedFactor × straight share / 50, e.g.
			// regulation 50, factor 0.3 and bendsPerc 0 give 1.3, and bendsPerc 100 gives 1; aero
			// term times 1 - aero_regulation × factor / 50, passing 1 as the factor's third
			// argument when aero_regulation is 0 or below and -1 otherwise.
			float avgStepspeed = MIN_SPEED +
							engine.getMaxSpeed(maxRunge, ENGINE_SPEED_CONTRIB)*
									(1f+
										engine_regulation * 
										engine.getSpeedFactor(MIN_REL_CUT_COMPONENT, REL_CUT_RATE) * 
										((100 - bendsPerc)/100)/ 
									     MAX_ENGINE_CONF
										) +
			                		aero.getMaxSpeed(maxRunge, AERO_SPEED_CONTRIB) * 
			                				(1f+
			                					aero_regulation * -1 *
			                					aero.getSpeedFactor(MIN_REL_CUT_COMPONENT, REL_CUT_RATE, (aero_regulation * -1 >= 0) ? 1 : -1)/ 
												MAX_AERO_CONF
			                					) +
			                		getTotalWeight()*WEIGHT_SPEED_CONTRIB * maxRunge/ MAX_WEIGHT;
			// Capped at MAX_SPEED only.
			return avgStepspeed > MAX_SPEED ? MAX_SPEED : avgStepspeed;
		}
		
		public float getAvgAccTrackPerc(float bendsPerc){
			return (getAvgAccTrack(bendsPerc) - MIN_ACC)/(MAX_ACC-MIN_ACC);
		}
		
		/// <summary>
		/// A positive engine_regulation lowers engine acceleration in proportion to the bend share,
		/// e.g. regulation 50, accFactor 0.3 and bendsPerc 100 give a multiplier of 0.7; the aero
		/// and weight terms take no regulation.
		/// </summary>
		public float getAvgAccTrack(float bendsPerc){
			float maxRunge = MAX_ACC - MIN_ACC;
			float avgStepAcc = MIN_ACC +
							engine.getMaxAcceleration(maxRunge, ENGINE_ACC_CONTRIB)*
									(1f+
										engine_regulation * -1 * 
										engine.getAccFactor(MIN_REL_CUT_COMPONENT, REL_CUT_RATE) * 
										(bendsPerc/100)/ 
									     MAX_ENGINE_CONF
										) +
										aero.getMaxAcceleration(maxRunge, AERO_ACC_CONTRIB) +
			                			getTotalWeight()*WEIGHT_ACC_CONTRIB* maxRunge/ MAX_WEIGHT;

			return Mathf.Min(avgStepAcc, MAX_ACC);
		}
		
		public float getReliabilityConfPerc(){
			return getReliabilityConf() / (MAX_REL-MIN_REL);	
		}
		
		/// <summary>
		/// Unlike getReliability this is neither cached nor capped at MAX_REL, and the tyre term
		/// takes no regulation.
		/// </summary>
		public float getReliabilityConf(){
			return calcEngineReliabilityConf() +
				calcAeroReliabilityConf() +
				tyre.getReliability(MAX_REL, TYRES_REL_CONTRIB);
		}
		
		/// <summary>
		/// Uses the absolute regulation, so any engine setting away from 0 lowers reliability, e.g.
		/// ±25 with relFactor 0.05 gives 1 - 0.05 × 25 / 50 = 0.975.
		/// </summary>
		float calcEngineReliabilityConf() {
			return engine.getReliability(MAX_REL, ENGINE_REL_CONTRIB) *
					(1f
						+ engine.getRelFactor(MIN_REL_CUT_COMPONENT, REL_CUT_RATE) * 
						(Mathf.Abs( engine_regulation ) * -1) / 
						MAX_ENGINE_CONF
					);
		}
		
		/// <summary>
		/// The sign passed to getRelFactor follows aero_regulation, 1 for 0 or above and -1 below,
		/// and the regulation itself then scales the factor.
		/// </summary>
		float calcAeroReliabilityConf() {
			return aero.getReliability(MAX_REL, AERO_REL_CONTRIB) *
					(1f
						+ aero.getRelFactor(MIN_REL_CUT_COMPONENT, REL_CUT_RATE, (aero_regulation >= 0) ? 1 : -1) * 
					aero_regulation / 
						MAX_AERO_CONF
					);
		}
		
		public MQRAerodynamic getAero(){
			return aero;
		}
		
		public MQREngine getEngine(){
			return engine;
		}
		
		public MQRTyre getTyre(){
			return tyre;
		}
		
		/// <summary>
		/// Read from the MTalentScout singleton rather than stored on the car.
		/// </summary>
		public MDriver getDriver(){
			return MTalentScout.getInstance().getDriver();
		}
		
		public int getAero_regulation () {
			return aero_regulation;
		}
		
		public int getEngine_regulation () {
			return engine_regulation;
		}
		
		public int getTyre_regulation () {
			return tyre_regulation;
		}
	
		public void setAero(MQRAerodynamic aero) {
			this.aero = aero;
		}
		
		public void setEngine(MQREngine engine) {
			this.engine = engine;
		}
		
		public void setTyre(MQRTyre tyre) {
			this.tyre = tyre;
		}
		
		public void setAero_regulation(int aero_regulation) {
			this.aero_regulation = aero_regulation;
		}	
		
		public void setEngine_regulation(int engine_regulation){
			this.engine_regulation = engine_regulation;
		}	
		
		public void setTyre_regulation(int tyre_regulation){
			this.tyre_regulation = tyre_regulation;
		}
	
		public int getDriverBehavior() {
			return driver_behavior;
		}
		
		public void setDriverBehavior(int driver_behavior) {
			this.driver_behavior = driver_behavior;
		} 
	
		/// <summary>
		/// Floored mean of the three conditions, e.g. 85, 85 and 86 give 256 / 3 = 85.33, returned
		/// as 85.
		/// </summary>
		public float getCondition()
		{
			float c = aero.Condition + engine.Condition + tyre.Condition;
			return Mathf.Floor( c/3f );
		}
		
		public float getConditionPerc()
		{
			return getCondition() / 100f;
		}
		
		public bool isPoorCondition()
		{
			// Judges the floored mean, so one worn part is not flagged on its own: 10, 100 and 100
			// give 70.
			return getCondition() <= MQRComponent.POOR_CONDITION;
		}
		
		public bool isMaxCondition()
		{
			return getCondition() >= MQRComponent.MAX_CONDITION;
		}
		
		/// <summary>
		/// Sets each part to perc × 100 instead of adding to its condition, e.g. 0.5 leaves all
		/// three at 50.
		/// </summary>
		public MQRCar repairConditionPerc( float perc ) 
		{
			aero.repairConditionPerc( perc );
			engine.repairConditionPerc( perc );
			tyre.repairConditionPerc( perc );
			
			return this;
		}
		
		public MQRCar setMaxCondition()
		{
			aero.setMaxCondition();
			engine.setMaxCondition();
			tyre.setMaxCondition();
			return this;
		}
		
		/// <summary>
		/// Floored mean of the three parts' repair costs.
		/// </summary>
		public int getRepairCost()
		{
			int v = aero.getRepairCost()
					+ engine.getRepairCost()
					+ tyre.getRepairCost();
			return Mathf.FloorToInt( v/3f );
		}
		
		/* Unit: minute */
		public int getRepairSkipCost(){
			// Returns 0 only when the floored mean equals MAX_CONDITION; otherwise averaged repair
			// seconds / BOOST_TIME_ADAPTER_REG, rounded, plus one, e.g. 900 s gives round(2.25) +
			// 1 = 3.
			if (getCondition() == MQRComponent.MAX_CONDITION)
				return 0;
			return Mathf.RoundToInt( getRepairTime() / MQRComponent.BOOST_TIME_ADAPTER_REG ) + 1;
		}
		
		/* Unit: second */
		public int getRepairTime()
		{
			// Floored mean of part repair times, e.g. conditions 85, 85 and 70 give 900, 900 and
			// 1800 s, averaged to 1200 s.
			int v = aero.getRepairTime()
					+ engine.getRepairTime()
					+ tyre.getRepairTime();
			return Mathf.FloorToInt( v/3f );
		}
	}
}
