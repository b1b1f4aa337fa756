/*
 * On click, plays a sound if a sound manager exists, opens the manager's behaviour choices, then
 * runs the optional activation callback.
 */
using UnityEngine;

public class StartBehaviourSettingButton : FinderBaseClass {
	
	public BehaviourManager manager;
	public Callback onClickCallbackAttivation;
	
	private void OnClick()
	{
		if(SoundManager.getInstance() != null)
			SoundManager.playFX(soundFX.radioComunication, false, false);
		
		manager.showAllButton();
		
		if(onClickCallbackAttivation != null)
			onClickCallbackAttivation();
	}
	
	private void OnCompleteMove()
	{
	}
}
