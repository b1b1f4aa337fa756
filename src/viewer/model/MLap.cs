/*
 * Holds one lap: its number, a version, lap events and the per-vehicle lap entries. The entry list
 * is mapped through the private vehiclesLap array property.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace viewer.model
{
	public class MLap
	{
		[JsonMapper.Include]
		private int numLap;	
		
		/// <summary>
		/// Not mapped directly; JSON reaches it through vehiclesLap, and the parameterless
		/// constructor leaves it null.
		/// </summary>
		private List<MVehicleLap> VehiclesLap;
		
		[JsonMapper.Include]
		private int version;
		
		[JsonMapper.Include]
		private MLapEvent[] lapEvents;
		
		public MLap ()
		{}

		public MLap (int numLap, List<MVehicleLap> laps)
		{
			this.numLap = numLap;
			
			this.VehiclesLap = laps;
		}
		
		[JsonMapper.Include]
		private MVehicleLap[] vehiclesLap {
			get { return this.VehiclesLap.ToArray(); } 
			// Appends instead of replacing, creating the list on first use, so assigning twice
			// keeps both batches.
			set {
				if (this.VehiclesLap == null) 
					this.VehiclesLap = new List<MVehicleLap>();
				this.VehiclesLap.AddRange(value);
			}
		}
		
		/// <summary>
		/// Larger getTime values sort first, so the order is by descending time.
		/// </summary>
		public void sortVechicleLap()
		{
			this.VehiclesLap.Sort(delegate(MVehicleLap v1, MVehicleLap v2)
			{
				float v1Time = v1.getTime();
				float v2Time = v2.getTime();
				if (v1Time < v2Time)
        			return 1;
				else if (v1Time > v2Time)
					return -1;
				return 0;
			});
		}
		
		/// <summary>
		/// Linear search returning the first matching entry's millisecond time, or 0 when none
		/// matches; the list must hold at least one entry, since index 0 is read before any count
		/// check.
		/// </summary>
		public float getTimeForVehicle(int vehicleId)
		{
			bool found = false;
			int i = 0;
			while (! found) {
				if (this.VehiclesLap[i].getUserId() == vehicleId) {
					found = true;
					return this.VehiclesLap[i].getTimeMillisec();
				} else {
					i++;
					if (i >= this.VehiclesLap.Count)
						found = true;
				}
			}
			return 0;
		}
		
		public int getNumLap ()
		{
			return numLap;
		}
		
		public void setNumLap (int numLap)
		{
			this.numLap = numLap;
		}
		
		public List<MVehicleLap> getVehiclesLap ()
		{
			return VehiclesLap;
		}
		
		public void setVehiclesLap (List<MVehicleLap> vehiclesLap)
		{
			this.VehiclesLap = vehiclesLap;
		}

		public int getVersion ()
		{
			return version;
		}

		public void setVersion (int version)
		{
			this.version = version;
		}

		public int getEventsNum ()
		{
			if (lapEvents == null)
				return 0;
			return lapEvents.Length;
		}

		public MLapEvent[] getLapEvents ()
		{
			return lapEvents;
		}

		public void setLapEvents (MLapEvent[] lapEvents)
		{
			this.lapEvents = lapEvents;
		}
	}
}
