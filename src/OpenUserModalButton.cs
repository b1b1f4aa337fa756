/*
 * Opens the user modal. In the duel level selection scene it first hides the friends list camera
 * and subscribes the duel manager's handler for when a modal unregisters.
 */
using UnityEngine;

public class OpenUserModalButton : MonoBehaviour {
	
	void OnClick(){
		if(MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.duel_levelSelection)
			((DuelLevelSelectionManager)LevelSelectionManager.getInstance()).friendsContainerCamera.gameObject.SetActive(false);

		if(MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.duel_levelSelection){
			ModalManager.getInstance().OnUnregisterModal += ((DuelLevelSelectionManager)LevelSelectionManager.getInstance()).OnFinishLoginModalHandler;
		}
		
		ModalManager.showUserModal();
	}
}
