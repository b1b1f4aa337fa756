/*
 * Fades out a result image. Nothing changes for 0.5 s, then alpha drops 0.625 per second until 2.1
 * s, so 1.6 s × 0.625 = 1 full alpha, and the object is deactivated. It fades a UITexture when
 * present, otherwise the renderer's _Color.
 */
using UnityEngine;

public class PMGResult : MonoBehaviour {

	private float startTime;

	private float step;

	private UITexture texture;
	private Color color;
	private float delta;
		// Use this for initialization
		void Start ()
		{
		startTime=Time.time;
		step=0.625f;
		texture = GetComponent<UITexture> ();
		
		if (texture == null) {
			color=renderer.material.GetColor("_Color");
		}
		}
		
		// Update is called once per frame
		void Update ()
		{
				
		delta=Time.time-startTime;
		if (delta > 0.5f) {
				if (delta > 2.1f) {
						gameObject.SetActive (false);
				} else {
						color.a-= step*Time.deltaTime;
						
						if (texture != null) {
			texture.alpha-=step*Time.deltaTime;
						} else {
								
			renderer.material.SetColor("_Color",color);
						
						}
				}
		}

		}
}
