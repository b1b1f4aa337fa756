/*
 * Returns to the quick-race scene after a quick race, and to duel level selection after any other
 * race type.
 */
using UnityEngine;

public class PlayAgainButton : MonoBehaviour {
	
	void OnClick()
    {
        SoundManager.playFX(soundFX.buttonStandard);
		if(AlreRoRaceManager.getInstance().currentRace.TypeInt == (int)viewer.model.MRace.RaceType.quick_race)
			MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.quick_race);
		else
			MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.duel_levelSelection);
	}
}
