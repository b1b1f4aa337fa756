/*
 * Runs on every machine update as the global step. A tap advances the balloon's message counter
 * and label, and clearing the flag makes each tap count once.
 */
using UnityEngine;

public class GlobalState : TutorialGeneralStep<TutorialGuy>
{
	BalloonManager balloon = BalloonManager.getInstance();
	
	public override void onEnter(TutorialGuy guy)
    {
		guy.setTapped(false);
    }
	
	public override void onUpdate(TutorialGuy guy)
    {
		if(guy.getTapped()){
			balloon.incrementMessageCounter();
			balloon.updateTutorialLabel();
			guy.setTapped(false);
		}
		NGUITools.AddWidgetCollider(balloon.gameObject);
	}
	
	public override void onExit(TutorialGuy guy)
    {
		guy.setTapped(false);
    }
}
