/*
 * Bumps the shared message counter on entry. Once the counter reads 1, it closes the event and
 * bumps the counter again, so the close runs only once.
 */
using UnityEngine;

public class MessageEvent : TutorialGeneralStep<TutorialEvent>
{
	public string eventMessage;
	private TutorialGeneralManager m = TutorialGeneralManager.getInstance();
	
	public override void onEnter(TutorialEvent eventClass)
    {
		m.incrementMessageCounter();
    }
	
	public override void onUpdate(TutorialEvent eventClass)
    {
		switch(m.getMessageCounter()){
			case 1:{
				eventClass.closeTutorialEvent();
				m.incrementMessageCounter();
				break;
			}
		}
	}
	
	public override void onExit(TutorialEvent eventClass)
    {
    }
}
