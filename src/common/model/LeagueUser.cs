/*
 * LitJson data record for one user's id, name, position, league id and score.
 */
using UnityEngine;
using LitJson;

namespace common.model {
	public class LeagueUser {
		[JsonMapper.Include()]
		public int userid;

		[JsonMapper.Include()]
		public string username;
		
		[JsonMapper.Include()]
		public int position;
		
		[JsonMapper.Include()]
		public int leagueId;

		[JsonMapper.Include()]
		public int score;		
	}
}
