/*
 * Base for timed jobs measured in Unix seconds. startWorking or resumeWorking sets the start,
 * finish and duration fields and subscribes working to the ClockManager second tick. Each tick
 * then calls onWorking, and finishWorking runs once the tick timestamp reaches the finish.
 * Subclasses override getWorkingDuration and the start, tick and finish hooks; startWorking,
 * working and finishWorking fire the matching event after the hook. Only the working flag and
 * startWorkPerc are stored in PlayerPrefs, under hashed keys built from getPPName, so the
 * timestamps must be rebuilt from server values through resumeWorking.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace common.model {
	public class MWorker : ICloneable {		
		/// <summary>
		/// Each event starts with an empty delegate so it can be raised before anyone subscribes.
		/// </summary>
		public event System.Action<MWorker> onStartWorkingEvent = delegate {};
		public event System.Action<MWorker> onWorkingEvent = delegate {};
		public event System.Action<MWorker> onFinishWorkingEvent = delegate {};	

		protected bool isworking;
		protected long workDuration;
		protected long startWorkTimestamp;
		protected float startWorkPerc;
		protected bool skipWork;
		protected bool forceNotification;
		protected bool dontAccept;

		/// <summary>
		/// -1 means no finish time is set; setFinishWorkTimestamp(-1) also zeroes WorkDuration.
		/// </summary>
		protected long finishWorkTimestamp=-1;
		
		protected List<string> alerts=new List<string>();

		/// <summary>
		/// getPPName is virtual and runs here before any subclass constructor body, so an override
		/// that reads subclass fields sees them unset.
		/// </summary>
		public MWorker() {
			isworking= (PlayerPrefs.GetInt (Utils.hash(this.getPPName()+".working"),0) == 0 ? false : true);
			startWorkPerc=PlayerPrefs.GetFloat (Utils.hash(this.getPPName()+".startWorkPerc"),0);
		}

		object System.ICloneable.Clone() {
			return Clone();
		}
		
		public MWorker Clone() {
			// The shallow copy keeps the same event subscribers, and the alerts list is rebuilt so
			// the clone's alerts can change on their own.
			MWorker nm=((MWorker)this.MemberwiseClone());
			nm.Alerts=new List<string>();
			foreach (string al in this.Alerts) {
				nm.Alerts.Add(al);
			}
			return nm;
		}

		public bool Working {get{return this.isworking;}set{isworking=value;}}
		public long WorkDuration {get{return this.workDuration;}set{workDuration=value;}}
		/// <summary>
		/// Setting this also recomputes WorkDuration from StartWorkTimestamp and writes the
		/// persisted flags.
		/// </summary>
		public long FinishWorkTimestamp {get{return this.finishWorkTimestamp;} set{setFinishWorkTimestamp(value); this.saveData();}}
		public long StartWorkTimestamp {get{return this.startWorkTimestamp;}set{startWorkTimestamp=value;}}
		public float StartWorkPerc {get{return this.startWorkPerc;}set{startWorkPerc=value;}}
		public bool SkipWork {get{return this.skipWork;}set{skipWork=value;}}
		public List<string> Alerts {get{return this.alerts;}set{alerts=value;}}
		public bool ForceNotification {get{return this.forceNotification;}set{forceNotification=value;}}
		public bool DontAccept {get{return this.dontAccept;}set{dontAccept=value;}}

		public virtual int getWorkingDuration(object topass=null) { return 0; }
		public virtual MWorker onStartWorking(object topass=null) { return this; }
		public virtual MWorker onWorking(object topass=null) { return this; }
		public virtual MWorker onFinishWorking(object topass=null) { return this; }
		
		public bool isWorking() { return Working; }
		public long getCurrentWorkinDuration() { return WorkDuration; }
		public long getFinishWorkingTimestamp() { return finishWorkTimestamp; }
		/// <summary>
		/// Seconds left until finish, floored at 0 once the finish has passed or when the finish is
		/// -1.
		/// </summary>
		public int getTimeToCompleteWorking() { int remaining=(int)(finishWorkTimestamp-Utils.DateTimeToUnixTimestamp(DateTime.Now)); return (remaining>=0?remaining:0); }
		/// <summary>
		/// 0 to 100 through the job; 0 while there is no duration.
		/// </summary>
		public float getWorkingPercentage() { return WorkDuration==0 ? 0f : (float)((Utils.DateTimeToUnixTimestamp(DateTime.Now)-startWorkTimestamp)/WorkDuration) *100; }

		//continua a lavorare se è già in lavorazione secondo i tempi passati oppure smette se non è più in lavorazione
		public MWorker resumeWorking(int deltaDuration=-1,int duration=-1) {
			// Both zero means the server has no job; a job still marked working locally is
			// finished without server confirmation. Both -1 (the defaults) only subscribe to the clock.
			if (deltaDuration==0 && duration==0) {
				// dontAccept stops subclasses from sending an accept for a job the server no
				// longer has; it is cleared afterwards, but forceNotification stays true.
				if(isworking) {
					if(Client.debug)
						Debug.Log("NESSUNA LAVORAZIONE DAL SERVER MA "+this.GetType()+" LAVORA: "+isworking);
					forceNotification=true;
					dontAccept=true;
					this.saveInsightsEvent();
					onFinishWorking(this);
					dontAccept=false;
				}
				// State is cleared whether or not a job was running, so a stale local flag cannot
				// survive.
				isworking=false;
				workDuration=0;
				finishWorkTimestamp=-1;
				startWorkTimestamp=0;
				StartWorkPerc=0;
				this.saveData();
			} else if(deltaDuration!=0 && duration!=0 && (deltaDuration!=-1 || duration!=-1)) {
				// Example: with deltaDuration 30, duration 120 and now 1000, the finish is 1030
				// and the start is 910. WorkDuration becomes 120 at the last step, which replaces
				// the value setFinishWorkTimestamp worked out from the old start.
				forceNotification=false;
				isworking=true;
				SkipWork=false;
				setFinishWorkTimestamp (Utils.getTimestamp ()+deltaDuration);
				startWorkTimestamp=FinishWorkTimestamp-duration;
				WorkDuration=FinishWorkTimestamp-StartWorkTimestamp;

				this.saveData ();
			}
			

			// Removing before adding keeps the handler subscribed only once, even when resume is
			// called repeatedly.
			if(isWorking()) {				
				ClockManager.getInstance().SecondListener-=working;
				ClockManager.getInstance().SecondListener+=working;
			}
			
			return this;
		}
		
		/// <summary>
		/// An already running job is not restarted; only its flags are saved again.
		/// </summary>
		public MWorker startWorking(object topass=null) {
			if (!isWorking ()) {
				isworking = true;
				SkipWork = false;
				workDuration = getWorkingDuration (topass);
				startWorkTimestamp = Utils.getTimestamp ();
				finishWorkTimestamp = startWorkTimestamp + workDuration;
				// With default arguments this only subscribes the tick handler, because isworking
				// is already true.
				resumeWorking ();
				// The hook runs after the timestamps are set and the job is subscribed, so a
				// subclass sees a live job.
				onStartWorking (topass);
				fireStartWorkingEvent ();
			}
			saveData ();
			return this;
		}
		
		/// <summary>
		/// Per-second clock handler. A skipped job has a finish of -1, so the next tick completes
		/// it.
		/// </summary>
		private void working(object clockManager,ClockCallbackArgs args) {
			if (isWorking ()) {
				onWorking ();
				fireWorkingEvent ();
				if (args.Timestamp >= FinishWorkTimestamp)
					finishWorking ();
			}
		}
		
		/// <summary>
		/// Completes the job at most once, because isWorking is checked first.
		/// </summary>
		private MWorker finishWorking() {
			if (Client.debug)
				Debug.Log ("WORKER " + getPPName () + " " + isworking);
			if (isWorking ()) {
				// State is reset and the handler removed before onFinishWorking, so the hook sees
				// the job as finished and cannot get another tick.
				isworking = false;
				workDuration = 0;
				finishWorkTimestamp = -1;
				startWorkTimestamp = 0;
				ClockManager.getInstance().SecondListener -= working;
				this.saveInsightsEvent();
				onFinishWorking ();
				fireFinishWorkingEvent ();
			}
			saveData ();
			return this;
		}
		
		/// <summary>
		/// Only marks the job; it completes on the next clock tick, where SkipWork blocks the
		/// server accept in subclasses and is reported in the insights event.
		/// </summary>
		public MWorker skipWorking() {
			setFinishWorkTimestamp(-1);

			SkipWork = true;
			return this;
		}		

		/// <summary>
		/// Writes only the working flag and startWorkPerc, forces a PlayerPrefs save, and always
		/// returns true.
		/// </summary>
		public bool saveData() {
			PlayerPrefs.SetInt (Utils.hash(this.getPPName()+".working"),(isworking?1:0));
			PlayerPrefs.SetFloat (Utils.hash(this.getPPName()+".startWorkPerc"),startWorkPerc);
			PlayerPrefs.Save ();
			return true;
		}

		public void saveInsightsEvent() {
			string nameMes=null;
			// The first type check that matches picks the event name.
			if(this is MTalentScout)
				nameMes="boughtDriver";
			else if(this is MGymDriver)
				nameMes="upgradedDriverGym";
			else if(this is MScoutOffice)
				nameMes="upgradedScoutOffice";
			else if(this is MGarage)
				nameMes="upgradedGarage";
			else if(this is MHandyMan)
				nameMes="repairedCar";
			else if(this is MMechanic) {
				MMechanic mech=((MMechanic)this);
				// Other component types leave the name null, so no event is sent.
				switch(mech.CompType) {
				case MQRComponent.CompType.Chassis:
					nameMes="upgradedAerodynamic";
					break;
				case MQRComponent.CompType.Engine:
					nameMes="upgradedEngine";
					break;
				case MQRComponent.CompType.Tyres:
					nameMes="upgradedTyres";
					break;
				}
			}

			// The event carries SkipWork as a string, so it records whether the job was skipped.
			if(!string.IsNullOrEmpty(nameMes)) {
				AmazonInsights.registerCustomEvent(nameMes,new KeyValuePair<string, string>("skipped",SkipWork.ToString()));
			}
		}
		
		/// <summary>
		/// Any value other than -1 takes the duration from the current StartWorkTimestamp, so set
		/// the start first.
		/// </summary>
		public MWorker setFinishWorkTimestamp(long timestamp) {
			if (timestamp == -1) {
				finishWorkTimestamp = -1;
				WorkDuration = 0;
			} else {
				finishWorkTimestamp = timestamp;
				WorkDuration = FinishWorkTimestamp - StartWorkTimestamp;
			}
			return this;
		}
		
		protected void fireStartWorkingEvent() {
			if (onStartWorkingEvent != null)
				onStartWorkingEvent (this);
		}
		
		protected void fireWorkingEvent() {
			if (onWorkingEvent != null)
					onWorkingEvent (this);
		}
		
		protected void fireFinishWorkingEvent() {
			if (onFinishWorkingEvent != null)
					onFinishWorkingEvent (this);
		}

		/// <summary>
		/// Default key prefix is the full runtime type name, so each subclass gets its own saved
		/// flags.
		/// </summary>
		public virtual string getPPName() {
			return "" + this.GetType ();
		}

		public delegate void Action();
	}
}
