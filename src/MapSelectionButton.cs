/*
 * Keeps the button pinned to a target transform every frame after other updates. On click it
 * clears any previously selected track and its glow before showing the chosen map.
 */
using UnityEngine;

public class MapSelectionButton : FinderBaseClass {
	public Transform positionTransform;
	public maps goToMap;
	
	public enum maps {
		europe,
		southAmerica
	}
	
	void Start()
	{
		updatePosition();
	}
	
	void updatePosition(){
		if(gameObject.transform.position != positionTransform.position){
			gameObject.transform.position = positionTransform.position;
		}
	}
	
	void LateUpdate()
	{
		updatePosition();
	}

	public void OnClick()
    {
        SoundManager.playFX(soundFX.buttonStandard);
		
		if (TrackSelectionButton.previousButton != null)
		{
			TrackSelectionButton.previousButton.setClicked(false).refreshGlow();
			LevelSelectionManager.getInstance().setCurrentTrack(-1);
		}

		LevelSelectionManager.getInstance().showLevel(goToMap);
	}
}
