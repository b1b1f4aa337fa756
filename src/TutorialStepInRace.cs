/*
 * Race tutorial step keyed on the shared message counter. The global step bumps the counter on a
 * tap just before this step updates, so each tap moves the script on. Some cases advance the
 * counter themselves. Counts without a case, such as 29, 32, 35, 42 and 43, are simply tapped
 * through until count 44 exits.
 */
using UnityEngine;

public class TutorialStepInRace : TutorialGeneralStep<TutorialGuy>
{
	private RaceTutorialManager r = (RaceTutorialManager)TutorialGeneralManager.getInstance();
	
	public override void onEnter(TutorialGuy guy)
    {
    }
	
	public override void onUpdate(TutorialGuy guy)
    {
		switch(r.getMessageCounter()){
			// This starts the race, hides the tutorial and background taps, and moves to 26, which
			// runs on the next step.
			case 25:{
				r.startRace();
				r.showTutorial(false);
				guy.setGlobalStateActivity(false);
				r.incrementMessageCounter();
				break;
			}
			case 26:{
				r.updateTutorialLabel();
				guy.setGlobalStateActivity(true);
				r.showTutorial(true);
				r.showCloseButton(true);
				break;
			}
			case 27:{
				r.setButton1(true);
				r.animateHandInButtonPosition();
				break;
			}
			case 28:{
				// Result 2 passes, so the counter moves on and the mini game resets. Any other
				// result disables taps and repeats the attempt through perpetualStart.
				if(r.getResult() == 2){
					r.setAngieTexture("Textures/PMGChars/char_angie_0");
					guy.setGlobalStateActivity(true);
					r.setTrafficLightButtonComponent(false);
					r.incrementMessageCounter();
					r.updateTutorialLabel();
					r.resetMiniGame();
				}
				else{
					r.setButton1(false);
					r.setAngieTexture("Textures/PMGChars/char_angie_1");
					r.hideManina();
					r.setTrafficLightButtonComponent(true);
					guy.setGlobalStateActivity(false);
					r.perpetualStart();
				}
				break;
			}
			case 30:{
				r.showTutorial(false);
				r.setAngieTexture("Textures/PMGChars/char_angie_0");
				r.setTrafficLightFirstPart(true);
				r.startRaceForReal();
				guy.setGlobalStateActivity(false);
				r.waitForSomething(18.0f);
				// Moving to 31 means the next step pauses the race.
				r.incrementMessageCounter();
				r.updateTutorialLabel();
				break;
			}
			case 31:{
				r.showTutorial(true);
				r.incrementMessageCounter();
				r.updateTutorialLabel();
				r.pauseRace();
				r.setTrafficLightFirstPart(false);
				guy.setGlobalStateActivity(true);
				break;
			}
			case 33:{
				r.setCurve1(true);
				r.animateHandInCurvePosition();
				break;
			}
			case 34:{
				// Result 4 passes the curve. Other results retry the curve mini game in the same
				// way as case 28.
				if(r.getResult() == 4){
					guy.setGlobalStateActivity(true);
					r.setTrafficLightCurveComponent(false);
					r.incrementMessageCounter();
					r.updateTutorialLabel();
					r.resetMiniGame();
					r.restoreManinaParent();
				}
				else{
					r.setAngieTexture("Textures/PMGChars/char_angie_1");
					r.setCurve1(false);
					r.hideManina();
					r.setTrafficLightCurveComponent(true);
					guy.setGlobalStateActivity(false);
					r.perpetualStartCurve();
				}
				break;
			}
			case 36:{
				r.showTutorial(false);
				r.resumeRace();
				r.setTrafficLightSecondPart(true);
				r.incrementMessageCounter();
				r.updateTutorialLabel();
				r.waitForSomething(10.0f);
				break;
			}
			case 37:{
				r.showTutorial(true);
				r.incrementMessageCounter();
				r.updateTutorialLabel();
				r.pauseRace();
				r.setTrafficLightSecondPart(false);
				guy.setGlobalStateActivity(true);
				r.waitForSomething(1.0f);
				break;
			}
			case 38:{
				r.animateHandInBehaviourPosition();
				r.setBehaviour1(true);
				break;
			}
			case 39:{
				// Until the behaviour controller flag is set, this shows the behaviour choice.
				// Once it is set, the third part and finish collider are enabled and the race
				// resumes.
				if(!r.retBehaviourController()){
					r.hideManina();
					r.setBehaviour1(false);
					r.firstBehaviourCont.SetActive(false);
					r.showBehaviour();
					guy.setGlobalStateActivity(false);
				}
				if(r.retBehaviourController()){
					r.setBehaviourController(false);
					r.setTrafficLightThirdPart(true);
					r.setFinishCollider(true);
					r.incrementMessageCounter();
					r.updateTutorialLabel();
					r.resumeRace();
				}
				break;
			}
			case 40:{
				r.setTrafficLightThirdPart(false);
				r.setFinishCollider(false);
				r.setAngieTexture("Textures/PMGChars/char_angie_0");
				r.setInformationWrapper(false);
				// The counter is bumped to 41 before the 6 second wait, so the next step shows the
				// closing message.
				r.incrementMessageCounter();
				r.waitForSomething(6.0f);
				break;
			}
			case 41:{
				r.incrementMessageCounter();
				r.updateTutorialLabel();
				r.showTutorial(true);
				break;
			}
			case 44:{
				r.showTutorial(false);
				r.setAnimationState(false);
				r.exit();
				break;
			}
		}
	}
	
	public override void onExit(TutorialGuy guy)
    {
    }
}
