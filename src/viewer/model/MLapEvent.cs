/*
 * Holds a driver name and a description for one lap event, both starting as empty strings and
 * changed only through the setters.
 */
namespace viewer.model
{
	public class MLapEvent
	{
		private string driverName = string.Empty;
		
		private string description = string.Empty;
		
		public MLapEvent ()
		{}
		
		public string getDriverName ()
		{
			return driverName;
		}
		
		public string getDescription ()
		{
			return description;
		}
		
		public void setDriverName (string driverName)
		{
			this.driverName = driverName;
		}
		
		public void setDescription (string description)
		{
			this.description = description;
		}
	}
}
