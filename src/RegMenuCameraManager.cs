/*
 * Registers itself as the menu camera instance while alive and hides the background after fading
 * to zero.
 */
using UnityEngine;

public class RegMenuCameraManager : MenuCameraManager 
{
	void Awake()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		instance = null;
	}	
	
	public void OnCompleteFade()
	{
		if( targetOpacity == 0f )
			bgSprite.gameObject.SetActive( false );
	}
}
