/*
 * Enters the race room for the selected track. When track 0 is selected, it instead fades the
 * background and switches to the quick-race tutorial scene after 1.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class PartecipateButtonScript : MonoBehaviour {
	
    void OnClick()
    {

		SoundManager.playFX(soundFX.enteringRaceRoom);

		
		
		if(LevelSelectionManager.getInstance().currentSelectedTrack != 0){
			LevelSelectionManager.getInstance().goToRaceRoom();
		}
		else{
		
			MenuCameraManager.getInstance().fadeBackground(1, 1, true);
			StartCoroutine("delayGoToTutorial");
		}
	}
	
	IEnumerator delayGoToTutorial(){
		yield return new WaitForSeconds(1.1f);
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.tutorialQuickRace);
	}
	
	
}
