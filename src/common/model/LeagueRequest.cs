/*
 * LitJson data record pairing a list of league users with two timing integers, exposed through
 * DeltaTime and Duration properties.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace common.model {
	public class LeagueRequest {		 
		/// <summary>
		/// The attribute lets LitJson map these private fields; code reads and writes them through
		/// the properties below.
		/// </summary>
		[JsonMapper.Include()]			private int deltaTime;
		[JsonMapper.Include()]			private int duration;
		[JsonMapper.Include()]			public List<LeagueUser> list;

		public int DeltaTime {get{return this.deltaTime;} set{deltaTime=value;}}
		public int Duration {get{return this.duration;} set{duration=value;}}

	}
}
