/*
 * Holds one step entry read by LitJson and turns it into a PMGCurve when stepType is "curve" or a
 * PMGButton otherwise. Colour travels as a hex string through colorHex because the mapper ignores
 * the Color field.
 */
using System;
using UnityEngine;
using LitJson;

public class PMGJsonMapper
{
	[JsonMapper.IgnoreAttribute]
		public Color color;
	
		public float delay;
		public float duration;
		public string text;
		public string stepType;
	public Vector3[] path;


		public Vector3 position = new Vector3();
		public float time = 1f;
		
		public String colorHex { 
				get { return Utils.ColorToHex(color); } 
				set { color = Utils.HexToColor(value);}
		}
		
		public aPMGStep getStep ()
		{
				aPMGStep step = new PMGButton ();
				if (stepType == "curve") {
				step = new PMGCurve ();
					PMGCurve curve=(PMGCurve)step;
						
					curve.path = path;
					curve.duration = duration;
				}
				
		step.delay = delay;
		step.time = time;
		// A 4:3 screen truncates to 133 and shifts the step 50 units left.
		int screenRatio = (int)((Screen.width / (float)Screen.height) * 100);
		if(screenRatio == 133) {
			position += new Vector3(-50f, 0, 0);
		}
		step.position = position;
		step.color = color;
		step.text = text;
		return step;
		}
}
