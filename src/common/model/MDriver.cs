/*
 * Models a racing driver whose energy regenerates with wall-clock time, whose three skills come
 * logarithmically from level and school, and whose training progress is kept as one session per
 * type. Condition is never stored directly: each read rebuilds it from a snapshot (energy value
 * plus timestamp), and each write resets that snapshot and the projected full-energy time. Skill
 * values are cached in a dictionary that initSkill refills, so code that changes Level or School
 * must call it afterwards, as copyFrom does. JSON round-trips go through the private condition and
 * sessions properties, which feed the same setters used at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace common.model
{
    public class MDriver : ICloneable
    {
        public enum Schools { Tiger, Dragon, Eagle, Jaguar }
        public enum Skills {  curveAbility, straightAbility, overtackingAbility }

        static public float MAX_CONDITION = 100f;
        static public float POOR_CONDITION = 20f;
        static public float MIN_CONDITION = 0f;
        /// <summary>
        /// Timestamp units for condition to climb from 0 to 100, so Condition gains 100/12000 per
        /// unit elapsed.
        /// </summary>
        static public float MAX_TIME_REGEN = 12000;
        /// <summary>
        /// Divisor that turns remaining regeneration time into boost credits in
        /// getCreditsToTotalEnergy.
        /// </summary>
        static public float BOOST_TIME_ADAPTER = 400;

        static public string[] enumNation = new string[15] {"ar",
        "be",
        "br",
        "ca",
        "de",
        "es",
        "fr",
        "ie",
        "it",
        "nl",
        "pl",
        "pt",
        "ru",
        "uk",
        "us"};
        static public string[] enumSex = new string[2] { "m", "f" };



        [JsonMapper.Include]
        int id = -1;

        [JsonMapper.Include]
        string name = "name";

        [JsonMapper.Include]
        string surname = "surname";

        [JsonMapper.Include]
        int level = 1;

        [JsonMapper.Include]
        int age = 18;

        [JsonMapper.Include]
        protected	int		maxLevel = 20;

        [JsonMapper.Include]
        Schools school;

        [JsonMapper.Include]
        Schools startSchool;

        /// <summary>
        /// Cached value per skill at the current level, filled by initSkill; it is not serialized,
        /// so it is rebuilt rather than loaded.
        /// </summary>
        Dictionary<Skills, float> skillValues = new Dictionary<Skills, float>();

        [JsonMapper.Include]
        int numRaces;

        [JsonMapper.Include]
        string nation = "uk";

        [JsonMapper.Include]
        string sex = "m";

        /// <summary>
        /// lastTimeEnergyCheck and lastEnergyCheck form the snapshot that Condition regenerates
        /// from, and the Condition setter always writes both together.
        /// </summary>
        double lastTimeEnergyCheck;

        float lastEnergyCheck;

        Dictionary<MTrainingSession.SessionType, MTrainingSession> _trainingSessions = new Dictionary<MTrainingSession.SessionType, MTrainingSession>();

        [JsonMapper.Include]
        int deltaTime;

        [JsonMapper.Include]
        int duration;

        [JsonMapper.Include]
        bool buying;

        MTrainingSession.SessionType currentSelectedMiniGame = MTrainingSession.SessionType.straightAbility;

        public MTrainingSession.SessionType CurrentSelectedMiniGame
        {
            get { return currentSelectedMiniGame; }
            set { currentSelectedMiniGame = value; }
        }

        /// <summary>
        /// Empties the skill cache so the next getSkill call recomputes it from the deserialized
        /// level and school.
        /// </summary>
        public void protoBeforeDeserialization()
        {
            skillValues.Clear();
        }

        /// <summary>
        /// Skills are computed here from the field defaults (level 1, the first school), so callers
        /// that later set Level or School must call initSkill again.
        /// </summary>
        public MDriver()
        {
            initSkill();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public MDriver Clone()
        {
            MDriver d = (MDriver)MemberwiseClone();
            // MemberwiseClone shares the skill and session dictionaries, so the clone gets fresh
            // ones (the sessions cloned) to keep the two drivers independent.
            d.skillValues = new Dictionary<Skills, float>(this.skillValues);
            // On the first addTrainingSession the getter seeds default sessions into this empty
            // dictionary, and each cloned session then replaces the default of its type.
            Dictionary<MTrainingSession.SessionType, MTrainingSession> tmpTs = new Dictionary<MTrainingSession.SessionType, MTrainingSession>();
            d.setTrainingSessions(tmpTs);
            foreach (KeyValuePair<MTrainingSession.SessionType, MTrainingSession> entry in this.TrainingSessions) 
            {
				d.addTrainingSession( entry.Value.Clone() );
			}
            return d;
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
        public string Surname
        { 
            get{ return surname; }
            set{ surname = value; }
        }
        public int Level
        { 
            get{ return level; }
            set{ level = value; }
        }
        public int Age
        { 
            get{ return age; }
            set{ age = value; }
        }
        public int MaxLevel
        { 
            get{ return maxLevel; }
            set{ maxLevel = value; }
        }
        public Schools School { 
            get{ return school; }
            set{ school = value; }
        }
        public Schools StartSchool {
            get{ return startSchool; }
            set{ startSchool = value; }
        }
        public Dictionary<Skills, float> SkillValues {
            get{ return skillValues; }
            set{ skillValues = value; }
        }
        public int NumRaces {
            get{ return numRaces; }
            set{ numRaces = value; }
        }
        public string Nation { 
            get{ return nation; }
            set{ nation = value; }
        }
        public string Sex { 
            get{ return sex; }
            set{ sex = value; }
        }

        public double LastTimeEnergyCheck {
            get { return lastTimeEnergyCheck; }
            set { lastTimeEnergyCheck = value; }
        }

        public float LastEnergyCheck {
            get { return lastEnergyCheck; }
            set { lastEnergyCheck = value; }
        }

        /// <summary>
        /// Seeds one session per type whenever the dictionary is empty, so readers always see
        /// entries, even right after an empty dictionary is assigned.
        /// </summary>
        public Dictionary<MTrainingSession.SessionType, MTrainingSession> TrainingSessions {
			get 
            {
                if (_trainingSessions.Count == 0) 
                { 
                    _trainingSessions.Add(MTrainingSession.SessionType.curveAbility, new MTrainingSession(MTrainingSession.SessionType.curveAbility, 10, 1));
                    _trainingSessions.Add(MTrainingSession.SessionType.overtackingAbility, new MTrainingSession(MTrainingSession.SessionType.overtackingAbility, 10, 1));
                    _trainingSessions.Add(MTrainingSession.SessionType.straightAbility, new MTrainingSession(MTrainingSession.SessionType.straightAbility, 10, 1));
                }

                return _trainingSessions; 
            }
			set{ _trainingSessions = value; }
		}

        /// <summary>
        /// Serialized view of the sessions: reading copies the values into a new list, and writing
        /// merges each entry by type through addTrainingSession, replacing any existing session of
        /// that type.
        /// </summary>
        [JsonMapper.Include]
        private List<MTrainingSession> sessions
        {
            get
            {
                List<MTrainingSession> r = new List<MTrainingSession>();

                foreach (KeyValuePair<MTrainingSession.SessionType, MTrainingSession> entry in this.TrainingSessions)
                {
                    r.Add(entry.Value);
                }

                return r;
            }
            set
            {
                foreach (MTrainingSession entry in value)
                {
                    addTrainingSession(entry);
                }
            }
        }

        public int DeltaTime {
            get{ return deltaTime; }
            set{ deltaTime = value; }
        }
        public int Duration {
            get{ return duration; }
            set{ duration = value; }
        }

        public bool Buying {
            set{ buying = value; }
            get{ return buying; }
        }

        /// <summary>
        /// Serialized form of Condition; loading a value goes through the Condition setter, so the
        /// loaded energy is stamped with the current time and regeneration restarts from load time.
        /// </summary>
        [JsonMapper.Include]
        private double condition {
            get
            {
                return Condition;
            }
            set
            {
                Condition = (float)value;
            }
        }

        /// <summary>
        /// Timestamp at which condition reaches 100, written only by the Condition setter.
        /// </summary>
        private double totalEnergyTimestamp;

        [JsonMapper.Ignore]
        public float Condition {
            get { 
                return Mathf.Min(100f, lastEnergyCheck + ((100f / MAX_TIME_REGEN) * 
                    ((float)(Utils.DateTimeToUnixTimestamp(DateTime.Now) - lastTimeEnergyCheck))));
            }
            // The timestamp and value must be stored before calcTimeToTotalEnergy runs, because it
            // reads Condition, which then equals the new value with zero elapsed time; setting 40
            // gives a full-energy time of now + 60 * 120 = now + 7200.
            set { 
                this.lastTimeEnergyCheck = Utils.DateTimeToUnixTimestamp(DateTime.Now);
                this.lastEnergyCheck = value;
                totalEnergyTimestamp = Utils.DateTimeToUnixTimestamp(DateTime.Now) + calcTimeToTotalEnergy();
            }
        }

        bool animateDriverUp;
        public bool AnimateDriverUp
        {
            get { return animateDriverUp; }
            set { animateDriverUp = value; }
        }

        /// <summary>
        /// Fraction of all sessions' work completed, summed across types: 3, 5 and 2 completed of
        /// 10 each gives 10/30, about 0.33. If every ToComplete is zero, float division yields NaN
        /// or infinity rather than throwing.
        /// </summary>
        public float getNextLevelTrainingPercentage()
        {
            float sumC = 0;
            float sumTC = 0;

            foreach (KeyValuePair<MTrainingSession.SessionType, MTrainingSession> entry in this.TrainingSessions)
            {
                sumTC += entry.Value.ToComplete;
                sumC += entry.Value.Completed;
            }

            return sumC / sumTC;
        }

        private float calcTimeToTotalEnergy()
        {
            return ( (100f - this.Condition) * (MDriver.MAX_TIME_REGEN / 100f) );
        }

        /// <summary>
        /// Remaining time until full energy, clamped at 0 once totalEnergyTimestamp has passed.
        /// </summary>
        public float getTimeToTotalEnergy()
        {
            return Mathf.Max(0, (float)(totalEnergyTimestamp - Utils.DateTimeToUnixTimestamp(DateTime.Now)));
        }

        /// <summary>
        /// Rounds the remaining time in BOOST_TIME_ADAPTER units and adds one, so even full energy
        /// costs 1 credit; 7200 remaining gives 18 + 1 = 19.
        /// </summary>
        public int getCreditsToTotalEnergy()
        {
            return Mathf.RoundToInt(getTimeToTotalEnergy() / BOOST_TIME_ADAPTER) + 1;
        }

        /// <summary>
        /// Keeps at most one session per type: an existing entry of the same type is dropped first,
        /// so Dictionary.Add does not throw on a duplicate key.
        /// </summary>
        public MDriver addTrainingSession(MTrainingSession ts)
        {
            if (this.TrainingSessions.ContainsKey(ts.Type))
            {
                this.TrainingSessions.Remove(ts.Type);
            }

            this.TrainingSessions.Add(ts.Type, ts);
            return this;
        }

        public bool isPoorCondition()
        {
            return this.Condition <= MDriver.POOR_CONDITION; 
        }

        /// <summary>
        /// True when the next level does not exceed the maximum driver level the gym building
        /// allows.
        /// </summary>
        public bool isTrainingBuildingLevelEnough()
        {
            return (this.Level + 1) <= MasterBuilder.getInstance().GymDriver.getMaxDriverLevel();
        }

        public void initSkill()
        {
            skillValues.Clear();

            skillValues.Add( Skills.curveAbility, ComputeSkillValue(Skills.curveAbility, this.Level));
            skillValues.Add( Skills.overtackingAbility, ComputeSkillValue(Skills.overtackingAbility, this.Level));
            skillValues.Add( Skills.straightAbility, ComputeSkillValue(Skills.straightAbility, this.Level));
        }

        /// <summary>
        /// A level other than the current one is computed on the fly and not cached; otherwise the
        /// cache is used, and it is refilled first if it was cleared, as after
        /// protoBeforeDeserialization.
        /// </summary>
        public float getSkill( Skills s, int lv = -1 )
        {
            if (lv != -1 && lv != level)
            {
                return ComputeSkillValue(s, lv);
            }

            if (skillValues.Count == 0) 
            {
                initSkill();
            }

            return skillValues[s];
        }

        public MDriver setTrainingSessions( Dictionary<MTrainingSession.SessionType, MTrainingSession> t )
        {
            this.TrainingSessions = t;
            return this;
        }

        float ComputeSkillValue(MDriver.Skills sk, int lv)
        {
            return getLogSkillValue(this.getSkillMax(sk), this.getSkillMin(sk), lv);       
        }

        /// <summary>
        /// Skill grows as log base MaxLevel of the level times skillMax, reaching skillMax at
        /// MaxLevel. Level 1 would give log 1 = 0, so it uses level 2's value minus 5: with
        /// MaxLevel 20 and skillMax 100 that is about 23.1 - 5 = 18.1.
        /// </summary>
        float getLogSkillValue(float skillMax, float skillMin, int lv)
        {
            if (lv == 1)
            {
                return ( Mathf.Log( ((float)lv + 1), MaxLevel ) * skillMax ) - 5;
            }

            return ( Mathf.Log( (float)lv, MaxLevel ) * skillMax );
        }

        public float getSkillMax( Skills sk )
        {
            return CompDriverParameters.getMaxSkillBySchool( this.school, sk );
        }

        public float getSkillMin( Skills sk )
        {
            return CompDriverParameters.getMinSkillBySchool( this.school, sk );
        }

        public float getEnergyPerc()
        {
            return (this.Condition / 100);
        }

        public bool isPoorEnergy()
        {
            return this.Condition <= POOR_CONDITION;
        }

        public bool isMaxEnergy()
        {
            return this.Condition >= MAX_CONDITION;
        }

        public float getEnergy()
        {
            return this.Condition;
        }

        public MDriver setMaxEnergy()
        {
            this.Condition = MAX_CONDITION;
            return this;
        }

        /// <summary>
        /// Inclusive level ranges mapped to boost cost tiers: levels 1 to 7 give tier 1, 8 to 14
        /// give tier 2, and 15 to 20 give tier 3.
        /// </summary>
        static Dictionary<int, List<int>> boostCostMap = new Dictionary<int, List<int>>() { { 1, new List<int>() { 1, 7 } },
					{ 2, new List<int>() { 8, 14 } }, { 3, new List<int>() { 15, 20 } } };
        
        /// <summary>
        /// Returns the tier whose range holds Level; the ranges do not overlap, so iteration order
        /// does not matter, and a level outside all of them, such as 0 or 21, yields 0.
        /// </summary>
        public int getBoostCostMap()
        {
             foreach( KeyValuePair<int, List<int>> entry in boostCostMap )
             {
                    if (this.Level >= entry.Value[0] && this.Level <= entry.Value[1])
                    {
                        return entry.Key;
                    }
             }


             return 0;
        }

        public int countTrainingSessionsLeft()
        {
            int count = 0;

            foreach( KeyValuePair<MTrainingSession.SessionType, MTrainingSession> entry in this.TrainingSessions )
            {
                count += entry.Value.ToDo();
            }

            return count;
        }

        /// <summary>
        /// Copies only the counters for each of this driver's session types from c and keeps this
        /// driver's session objects; the indexer throws KeyNotFoundException if c lacks one of
        /// those types.
        /// </summary>
        public MDriver copyTrainingSessions(MDriver c)
        {
            foreach (KeyValuePair<MTrainingSession.SessionType, MTrainingSession> entry in this.TrainingSessions)
            {
                entry.Value.ToComplete = c.TrainingSessions[entry.Key].ToComplete;
                entry.Value.Completed = c.TrainingSessions[entry.Key].Completed;
            }

            return this;
        }

        /// <summary>
        /// Overwrites identity, level, school and related fields from d; Condition takes d's
        /// currently regenerated value and restarts the snapshot from now.
        /// </summary>
        public MDriver copyFrom(MDriver d, bool animation = true)
        {
            int oldId = this.Id;
            int levelOld = this.Level;
            this.Id = d.Id;
            this.Name = d.Name;
            this.Surname = d.Surname;
            this.Level = d.Level;
            this.MaxLevel = d.MaxLevel;
            this.Age = d.Age;
            this.School = d.School;
            this.StartSchool = d.StartSchool;
            this.Condition = d.Condition;
            this.NumRaces = d.NumRaces;
            this.Nation = d.Nation;

            // Skills are recomputed after Level and School change, so the cache matches the copied
            // values.
            initSkill();
            copyTrainingSessions(d);
            // A different id means another driver was loaded, so no level-up animation is flagged
            // for it.
            if (oldId != this.Id)
            {
                animation = false;
            }
            if (animation && levelOld != this.Level)
            {
                this.AnimateDriverUp = true;
            }
            // Any level change, animated or not, asks the talent scout for new driver proposals.
            if (levelOld != this.Level)
            {
                MTalentScout.getInstance().proposeNewDrivers();
            }

            return this;
        }

    }
}
