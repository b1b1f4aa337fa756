/*
 * Holds one user's qualification entry for LitJson mapping: user and driver details, qualification
 * time and car livery, plus formatted driver-name helpers.
 */
using System;
using LitJson;

using common.model;

namespace viewer.model
{
	public class MQualificationUser
	{
		[JsonMapper.Include]
		private int userid;
		
		[JsonMapper.Include]
		private string username;
		
		[JsonMapper.Include]
		private String drivername;

		[JsonMapper.Include]
		private String driversurname;
		
		[JsonMapper.Include]
		private int driverschool;
		
		[JsonMapper.Include]
		private String drivernation;
		
		[JsonMapper.Include]
		private float qualificationtime;
		
		[JsonMapper.Include]
		private MCarLivery livery;
		
		/// <summary>
		/// Caches the result of getDriverShortString; empty means not yet computed.
		/// </summary>
		private string shortString = string.Empty;
		
		public MQualificationUser ()
		{}
		
		/// <summary>
		/// Surname and nation are not set here and stay null.
		/// </summary>
		public MQualificationUser (int uId, string uName, string dName, int dSchool, float qTime, MCarLivery livery)
		{
			this.userid = uId;
			this.username = uName;
			this.drivername = dName;
			this.driverschool = dSchool;
			this.qualificationtime = qTime;
			this.livery = livery;
		}
		
		public MCarLivery Livery {
			get {
				return livery;
			}
		}
		
		public int getUserId ()
		{
			return userid;
		}
		
		public string getUsername ()
		{
			return username;
		}
		
		/// <summary>
		/// Computed once and cached: surnames shorter than three characters are kept as they are,
		/// longer ones become their first three letters in upper case, e.g. "xyzab" gives "XYZ".
		/// Requires a non-null surname.
		/// </summary>
		public string getDriverShortString()
		{
			if (shortString == string.Empty) {
				if (driversurname.Length < 3)
					shortString = driversurname;
				else
					shortString = driversurname.ToUpper().Substring(0, 3);
			}
			return shortString;
				
		}
		
		/// <summary>
		/// With shortName, only the upper-cased first initial and a dot precede the surname, e.g.
		/// "abc" and "Xyz" give "A. Xyz"; this form needs a non-empty first name.
		/// </summary>
		public string getDrivername (bool shortName = false)
		{
			return (shortName? drivername.ToUpper().Substring(0, 1) + "." : drivername) + " " + driversurname;
		}
		
		public float getQualificationtime ()
		{
			return qualificationtime;
		}

		public void setUserId (int userId)
		{
			this.userid = userId;
		}
		
		public void setUsername (String username)
		{
			this.username = username;
		}
		
		public void setDrivername (String drivername)
		{
			this.drivername = drivername;
		}
		
		public void setQualificationtime (float qualificationtime)
		{
			this.qualificationtime = qualificationtime;
		}
		
		public int getDriverSchool ()
		{
			return driverschool;
		}
		
		public string getDriverNation ()
		{
			return drivernation;
		}
	}
}
