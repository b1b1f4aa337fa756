/*
 * Holds the state of one race for LitJson mapping: id, lap count, timing deltas, weather, user
 * limits, type, status and track. Lap results and a countdown are kept only locally. Lap results
 * live in an array indexed from 1, which setLaps, setLap and the time queries share. Times come in
 * milliseconds and the time queries return seconds.
 */
using System;
using LitJson;
using UnityEngine;

namespace viewer.model
{
	public class MRace
	{
		public enum RaceType
		{
			quick_race = 0,
			duel = 1
		};

		[JsonMapper.Include]
		private string id = string.Empty;
		
		[JsonMapper.Include]
		private int totalLaps;
		
		[JsonMapper.Include]
		private int data;
		
		[JsonMapper.Include]
		private int delta;
		
		[JsonMapper.Include]
		private int deltaStart;

		/// <summary>
		/// Starts at 30 unless set.
		/// </summary>
		[JsonMapper.Include]
		private int deltaAssembly = 30;
		
		[JsonMapper.Include]
		private int weather = WEATHER_SUNNY;
		public static int WEATHER_SUNNY = 0;
		public static int WEATHER_DRIZZLE = 1;
		public static int WEATHER_RAIN = 2;
		[JsonMapper.Include]
		private int minUser, maxUser;
		
		[JsonMapper.Include]
		private int totalUser;
		
		/// <summary>
		/// JSON writes the race type here: null becomes 0, otherwise the value must be a boxed int,
		/// since unboxing any other numeric type throws InvalidCastException.
		/// </summary>
		[JsonMapper.Include]
		private object type {
			get { return this._type;}
			set { _type = value == null ?0 : (int)value; }
		}
		
		[JsonMapper.Include]
		private int status;
		public static int STATUS_WAIT = 0;
		public static int STATUS_ASSEMBLY = 1;
		public static int STATUS_IN_RACE = 2;
		public static int STATUS_TERMINATE = 3;
		
		private int _type;
		
		[JsonMapper.Include]
		private MTrack track;
		
		/// <summary>
		/// Slot 0 is unused; lap n lives at index n.
		/// </summary>
		private MLap[] laps;
		
		/// <summary>
		/// Starts at -1 and is loaded from delta by setCountDownDefaultState.
		/// </summary>
		private int currentCountDown = -1;
		
		public static int LEVEL_EASY = 0;
		public static int LEVEL_MEDIUM = 1;
		public static int LEVEL_HARD = 2;
		
		private bool currentSelected;
		
		private int version = 1;
		
		public MRace ()
		{
		}
		
		public int DeltaAssembly {
			get {
				return deltaAssembly;
			}
			set {
				deltaAssembly = value;
			}
		}
		
		/// <summary>
		/// Picks the enum value by position, so 0 is quick_race and 1 is duel; any other stored
		/// number throws.
		/// </summary>
		public RaceType Type {
			get {
				return (RaceType)System.Enum.GetValues(typeof(RaceType)).GetValue(_type); 
			}
		}
		
		public int TypeInt { 
			get{ return _type; }
			set { _type = value; }
		}

		public string getId ()
		{
			return this.id;
		}

		public void setId (string id)
		{
			this.id = id;
		}

		public int getTotalLaps ()
		{
			return this.totalLaps;
		}

		public void setTotalLaps (int totalLaps)
		{
			this.totalLaps = totalLaps;
		}

		public int getData ()
		{
			return this.data;
		}

		public void setData (int data)
		{
			this.data = data;
		}
		
		public int getWeather ()
		{
			return this.weather;
		}
		
		public void setWeather (int weather)
		{
			this.weather = weather;		
		}

		public int getMinUser ()
		{
			return this.minUser;
		}

		public void setMinUser (int minUser)
		{
			this.minUser = minUser;
		}

		public int getMaxUser ()
		{
			return this.maxUser;
		}

		public void setMaxUser (int maxUser)
		{
			this.maxUser = maxUser;
		}
		
		public int getTotalUser ()
		{
			return this.totalUser;
		}

		public void setTotalUser (int totalUser)
		{
			this.totalUser = totalUser;
		}
		
		public MLap[] getLaps ()
		{
			return this.laps;
		}

		public void setLaps (MLap[] laps)
		{
			this.laps = laps;
			
			Debug.Log("MRace.setLaps: " + this.laps.Length);
			
			// totalLaps leaves out the unused slot 0.
			this.totalLaps = this.laps.Length - 1;
		}
		
		/// <summary>
		/// Reallocates when the array is missing or not totalLaps + 1 long, dropping laps stored
		/// before; with totalLaps 3 the array has 4 slots and valid positions 1 to 3.
		/// </summary>
		public void setLap (int pos, MLap lap)
		{
			if (this.laps == null || this.laps.Length != this.totalLaps + 1) {
				this.laps = new MLap[this.totalLaps + 1];
			}
			this.laps[pos] = lap;
		}

		public MTrack getTrack ()
		{
			return this.track;
		}

		public void setTrack (MTrack track)
		{
			this.track = track;
		}
		
		public int getDelta ()
		{
			return this.delta;
		}

		public void setDelta (int delta)
		{
			this.delta = delta;
		}
		
		public void setCountDownDefaultState ()
		{
			currentCountDown = delta;
		}

		public int getSecondsToGo ()
		{
			return currentCountDown;
		}

		public int getStatus ()
		{
			return this.status;
		}

		public void setStatus (int status)
		{
			this.status = status;
		}
		
		public bool isCurrentSelected()
		{
			return this.currentSelected;
		}
		
		public void setCurrentSelected(bool isCurrentSelected)
		{
			this.currentSelected = isCurrentSelected;
		}
		
		/// <summary>
		/// Divides the lap's millisecond time by 1000; a vehicle absent from that lap gives 0.
		/// </summary>
		public float getTimeForVehicleAndLap (int vId, int lapNum)
		{
			return laps[lapNum].getTimeForVehicle(vId) / 1000f;
		}
		
		/// <summary>
		/// Sums laps 1 to lapnum inclusive, or every lap when lapnum is -1, skipping null slots;
		/// e.g. lapnum 2 adds laps 1 and 2. Milliseconds are converted to seconds.
		/// </summary>
		public float getTotalTimeForVehicleById (int vid, int lapnum = -1)
		{
			if (lapnum == -1)
				lapnum = this.laps.Length;
			else
				lapnum += 1;
			float totalTime = 0.0f;
			for (int lap = 1; lap < lapnum; lap++) {
				if (this.laps[lap] != null)
					totalTime += this.laps[lap].getTimeForVehicle(vid);
			}
			return totalTime / 1000f;		
		}
		
		/// <summary>
		/// Uses the absolute countdown, so -75 and 75 both give 1 minute and 15 seconds.
		/// </summary>
		public string getFormattedTimeToGo ()
		{
			long seconds = Mathf.Abs(currentCountDown);
			int minutes = (int)(seconds / 60);
			int remainSeconds = (int)(seconds - minutes * 60);
			return Utils.formatMinSec(minutes) + ":" + Utils.formatMinSec(remainSeconds);
		}
		
		public int getVersion ()
		{
			return version;
		}
		
		public void setVersion (int v)
		{
			version = v;
		}
	}
}
