/*
 * Restarts the shared message counter at 0, shows the label, and enables the HUD collider while
 * fading the HUD to half alpha. At count 3 the event closes and the HUD fades out.
 */
using UnityEngine;

public class TutorialClickOnTalentScout : TutorialGeneralStep<TutorialEvent>
{
	private TutorialGeneralManager m = TutorialGeneralManager.getInstance();
	
	public override void onEnter(TutorialEvent eventClass)
    {
		m.setMessageCounter(0);
		eventClass.updateTutorialLabel();
		m.hud.GetComponent<BoxCollider>().enabled = true;
		TweenAlpha.Begin(m.hud, 0.5f, 0.5f);
    }
	
	public override void onUpdate(TutorialEvent eventClass)
    {
		switch(m.getMessageCounter()){
			case 3:{
				eventClass.closeTutorialEvent();
				// Moving past 3 keeps the close from repeating.
				m.incrementMessageCounter();
				m.hud.GetComponent<BoxCollider>().enabled = false;
				TweenAlpha.Begin(m.hud, 0.5f, 0);
				break;
			}
		}
	}
	
	public override void onExit(TutorialEvent eventClass)
    {
    }
}
