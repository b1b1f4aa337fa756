/*
 * On click, plays the button sound when a SoundManager exists, then starts the linked mini-game;
 * OnCompleteMove shows the notification.
 */
using UnityEngine;

public class StartMiniGameButton : FinderBaseClass
{
	public IMiniGame miniGameObject;
	public GameObject notification;

	public void OnCompleteMove()
	{
		this.notification.SetActive(true);
	}

	private void OnClick()
	{
		if (SoundManager.getInstance() != null)
		{
			SoundManager.playFX(soundFX.buttonMinigame, false, false);
		}
		this.miniGameObject.startGame();
	}
}
