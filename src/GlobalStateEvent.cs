/*
 * On update, a pending tap on the event advances the balloon's message counter and shows the label
 * for the event's name. The flag is then cleared, so one tap counts once.
 */
using UnityEngine;

public class GlobalStateEvent : TutorialGeneralStep<TutorialEvent>
{
	BalloonManager balloon = BalloonManager.getInstance();
	
	public override void onEnter(TutorialEvent eventClass)
    {
		eventClass.setTapped(false);
    }
	
	public override void onUpdate(TutorialEvent eventClass)
    {
		if(eventClass.getTapped()){
			balloon.incrementMessageCounter();
			balloon.updateTutorialLabelOnEvent(eventClass.eventName);
			eventClass.setTapped(false);
		}
		NGUITools.AddWidgetCollider(balloon.gameObject);
	}
	
	public override void onExit(TutorialEvent eventClass)
    {
		eventClass.setTapped(false);
    }
}
