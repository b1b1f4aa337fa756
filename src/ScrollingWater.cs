/*
 * Scrolls the renderer's main texture vertically every frame.
 */
using UnityEngine;

public class ScrollingWater : MonoBehaviour 
{
	public float speed;

	public ScrollingWater()
	{
	}
	
	void Update() 
	{
		float x = renderer.material.mainTextureOffset.y;
		// Horizontal offset is forced to zero; deltaTime makes speed a per-second rate.
		renderer.material.mainTextureOffset = new Vector2(0f, x + speed * Time.deltaTime);
	}
}
