/*
 * Plays a vanish effect on a background sprite or plain renderer. Alpha falls by 1 per second for
 * alphaDuration, while the size grows by half its starting width (or x scale) over dimDuration.
 */
using UnityEngine;

public class PMGbgSpriteDestroyAnimation : MonoBehaviour {

	private float dimDuration = 0.3f;
	private float alphaDuration = 1;
	
	private UISprite sprite;
	private float dimStep;
	private int dimIntStep;
	private float alphaStep;
	private Color currentColor;
	private float time;
	
	private float startTime;

	void Start () {
		sprite = GetComponent<UISprite>();
		alphaStep = 1.0f/alphaDuration;
		if (sprite == null) {
			dimStep = transform.localScale.x*0.5f/dimDuration;
			currentColor = renderer.material.GetColor ("_Color");
		} else {
			dimStep = sprite.width*0.5f/dimDuration;
			currentColor = sprite.color;
		}
		startTime = Time.time;
	}
	
	void Update () {
		time = Time.time-startTime;
		if (time< alphaDuration) {
			currentColor.a -= alphaStep*Time.deltaTime;
			if (sprite == null) {
				renderer.material.SetColor ("_Color", currentColor);
			} else {
				sprite.color=currentColor;
			}
			
		}
		if (time < dimDuration) {
			if (sprite == null) {
				transform.localScale += new Vector3 (dimStep, dimStep, 1)*Time.deltaTime;
			} else {
				// Sprite sizes are integers, so per-frame growth is rounded and never less than
				// one pixel.
				dimIntStep = Mathf.Max(1,Mathf.RoundToInt(dimStep*Time.deltaTime));
				sprite.width += dimIntStep;
				sprite.height += dimIntStep;
			}
		}
	}
}
