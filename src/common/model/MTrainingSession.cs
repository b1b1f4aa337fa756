/*
 * Tracks a training session: a type kept as a string for JSON and two counters, toComplete and
 * completed, defaulting to 9 and 1. The enum Type property converts to and from that string.
 */
using System;
using LitJson;

namespace common.model
{
	public class MTrainingSession : ICloneable
	{
		[JsonMapper.Include]
		public string type;
		
		[JsonMapper.Include]
		private int toComplete = 9;
		
		[JsonMapper.Include]
		private int completed = 1;
		
		public MTrainingSession() {}
		
		public MTrainingSession(SessionType Type, int toComplete, int completed)
		{
			this.Type = Type;
			this.ToComplete = toComplete;
			this.Completed = completed;
		}
		
		public enum SessionType
    	{	
    		none = 0,	
			straightAbility = 1,
			curveAbility = 2,
			overtackingAbility = 3
    	}
    	
    	object ICloneable.Clone()
		{
			return this.Clone();
		}
		
		public MTrainingSession Clone()
		{
			return (MTrainingSession)this.MemberwiseClone();
		}
		
		public SessionType Type {
			set {
				type = value.ToString();
			}
			// Matches the stored string against the enum names ignoring case and returns none when
			// nothing matches; the string must be non-null, so a session built without a type
			// throws here.
			get {
				foreach (SessionType en in Enum.GetValues(typeof (SessionType))) {
					if (en.ToString().ToLower().Equals(type.ToLower())) {
						return en;
					}
				}
				return SessionType.none;
			}
		}
		
		public int ToComplete {
			get {
				return toComplete;
			}
			set {
				this.toComplete = value;
			}
		}
		
		public int Completed {
			get {
				return completed;
			}
			set {
				this.completed = value;
			}
		}
		
		/// <summary>
		/// With the defaults, 9 - 1 = 8.
		/// </summary>
		public int ToDo()
		{
			return this.ToComplete - this.Completed;
		}
	}
}
