/*
 * Returns the player from the current menu scene to the main menu once they confirm in a mini
 * modal. Inside a joined race it only unsubscribes from that race. Otherwise it closes the socket
 * and modal, fades the background and switches scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using common.model;

public class ButtonBackToHQ : MonoBehaviour {
	void OnClick() {
		SoundManager.playFX(soundFX.buttonStandard);
		// The duel screen's friends camera is turned off before the confirmation opens.
		if(MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.duel_levelSelection) {
			DuelLevelSelectionManager DuelSel = (DuelLevelSelectionManager) LevelSelectionManager.getInstance();
			DuelSel.friendsContainerCamera.gameObject.SetActive(false);
		}
		ModalManager.showMiniModal("genericAlert.title", "alert.abandonRace.message", "alert.abandonRace.button", MiniModal.MiniModalButtonType.simple, () => {
			// A non-empty currentRaceId sends the confirm action only to unsubscribe. The rest of
			// this branch runs only when no race id is held.
			if((LevelSelectionManager.getInstance() != null) && (LevelSelectionManager.getInstance().currentRaceId != String.Empty)) {
				LevelSelectionManager.getInstance().unsubscribe();
			} else {
				if(socket.getInstance() != null) {
					socket.getInstance().closingSocket();
				}
				ModalManager.getInstance().closeLast();
				MenuCameraManager.getInstance().fadeBackground(1f, 1f);
				StartCoroutine(cambioScena());
				// The scene is still read as the duel one here because the switch waits in
				// cambioScena.
				if (MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.duel_levelSelection) {
					DuelLevelSelectionManager DuelSel = (DuelLevelSelectionManager) LevelSelectionManager.getInstance();
					DuelSel.friendsContainerCamera.gameObject.SetActive(false);
				}
			}
		}, true); 	
	}

	/// <summary>
	/// Waits one second after the fade starts before asking the scene manager for the main menu.
	/// </summary>
	private IEnumerator cambioScena(){
		yield return new WaitForSeconds(1.0f);
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
	}


}
