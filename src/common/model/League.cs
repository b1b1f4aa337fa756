/*
 * Plain data record of three integers, num, min and max, each included in LitJson mapping.
 */
using UnityEngine;
using LitJson;

namespace common.model {
	public class League {
		[JsonMapper.Include()]
		public int num;

		[JsonMapper.Include()]
		public int min;
		
		[JsonMapper.Include()]
		public int max;		
	}
}
