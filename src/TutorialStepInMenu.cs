/*
 * Menu tutorial step keyed on the shared message counter. It opens the tutorial scene on entry,
 * and each update acts on the current count by changing the character art, the ranking and the
 * gate.
 */
using UnityEngine;

public class TutorialStepInMenu : TutorialGeneralStep<TutorialGuy>
{
	private MainTutorialManager m = (MainTutorialManager)TutorialGeneralManager.getInstance();
	
	public override void onEnter(TutorialGuy guy)
    {
        m.openSceneTutorial(1.0f);
    }
	
	public override void onUpdate(TutorialGuy guy)
    {
		switch(m.getMessageCounter()){
			case 3:{
				m.setAngieTexture("Textures/PMGChars/char_angie_1");
				break;
			}
			case 4:{
				m.setAngieTexture("Textures/PMGChars/char_angie_0");
				m.setRankingVisibility(true);
				break;
			}
			case 7:{
				m.setAngieTexture("Textures/PMGChars/char_angie_1");
				m.goToGate();
				
				m.buildingsAttivation(MainTutorialManager.Buildings.gate, true);
				m.buildingsVisibility(MainTutorialManager.Buildings.gate, true);
				
				m.setRankingVisibility(false);
				// Moving to 8 keeps the gate setup from repeating and starts waiting for the gate
				// click.
				m.incrementMessageCounter();
				break;
			}
			case 8:{
				if(guy.getClickOnBuildConfirmation("Gate")){
					m.incrementMessageCounter();	
				}
				break;
			}
			case 9:{
				m.showTutorial(false);
				guy.setGlobalStateActivity(false);
				m.waitBeforeChangeScene(2.0f);
				// Jumping to 22 leaves every menu case, so this step then does nothing.
				m.setMessageCounter(22);
				break;
			}
		}
	}
	
	public override void onExit(TutorialGuy guy)
    {
    }
}
