/*
 * Runs the quick-race tutorial scene, giving the tutorial steps the actions they call: fading the
 * inherited hud, starting and pausing the scripted race, arming the checkpoint mini-games and
 * moving the pointing hand. Start sets up the scene and fades in; from then on timed coroutines
 * call TutorialFSM<TutorialGuy>.getInstance().forceOneStep() to advance the tutorial once a delay
 * or mini-game ends. Passed button and curve mini-games are counted in result, which steps read
 * through getResult. A flag-driven loop in Update keeps restarting a coroutine that toggles the
 * hand's glow until hideManina stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceTutorialManager : TutorialGeneralManager {

	public GameObject manina;
	public GameObject hand_glow;
	public GameObject tutorialButtonCheckPoint;
	public GameObject tutorialFirstPart;
	public GameObject tutorialSecondPart;
	public GameObject tutorialThirdPart;
	public GameObject tutorialCurveCheckPoint;
	public GameObject firstButton;
	public GameObject firstCurve;
	public GameObject firstBehaviour;
	public GameObject firstBehaviourCont;
	public GameObject raceHudWrapper;
	/// <summary>
	/// Read and written only through getAnimationState and setAnimationState.
	/// </summary>
	private bool animationState;
	/// <summary>
	/// Set when the behaviour button's second callback fires; read back by retBehaviourController.
	/// </summary>
	private bool behaviourController;
	/// <summary>
	/// While true, Update starts the simulateClick loop; simulateClick itself clears and sets it
	/// again.
	/// </summary>
	private bool simulateClickController;
	private Transform maninaOriginalParent;
	/// <summary>
	/// Number of checkpoint mini-games passed, reset to zero in Start and raised in perpetualButton
	/// and perpetualCurve.
	/// </summary>
	private int result;
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		// Marks the quick-race tutorial as the current scene and starts the balloon's message
		// counter at 22 before the tutorial is shown.
		MenuScenesManager.getInstance().setCurrentScene(MenuScenesManager.Scene.tutorialQuickRace);
		setMessageCounter(22);
		updateTutorialLabel();
		animationState = false;
		simulateClickController = false;
		// Stores the hand's parent so restoreManinaParent
		// can reattach it after steps reparent it.
		maninaOriginalParent = manina.gameObject.transform.parent;
		result = 0;
		hud.SetActive(true);
		StartCoroutine(onCompleteFadeIn(1f));
	}
	/// <summary>
	/// Holds the opaque hud for waitTime, fades it out over 1 s, waits waitTime again so the fade
	/// has completed when waitTime is 1, then hides the hud and brings the tutorial in.
	/// </summary>
	private IEnumerator onCompleteFadeIn(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		TweenAlpha.Begin(hud, 1.0f, 0f);
		yield return new WaitForSeconds(waitTime);
		hud.SetActive(false);
		showTutorial(true);
	}
	/// <summary>
	/// simulateClick clears the flag before its first yield, so only one instance starts per cycle;
	/// after its 1.5 s wait it sets the flag again and the next frame starts a new cycle.
	/// </summary>
	void Update()
	{
		if(simulateClickController)
			StartCoroutine("simulateClick", 1.5f);
	}
	public void startRace()
	{
		// Cancels every coroutine on this object, including the fade-in and any pending
		// simulateClick cycle, before the race-start fade begins.
		StopAllCoroutines();
		hud.SetActive(true);
		TweenAlpha.Begin(hud, 1.0f, 1.0f);
		StartCoroutine(onCompleteFade1(3f));
	}
	/// <summary>
	/// After waitTime the hud fades out while the race is prepared and the tutorial steps once; the
	/// hud is switched off 2.2 s later, after its 1 s fade has ended.
	/// </summary>
	private IEnumerator onCompleteFade1(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		TweenAlpha.Begin(hud, 1.0f, 0f);
		FakeTutorialRace.getInstance().prepareToRace();
		TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
		yield return new WaitForSeconds(2.2f);
		hud.SetActive(false);
	}
	public void startRaceForReal()
	{
		StartCoroutine(initRace(4f));
	}
	/// <summary>
	/// FakeTutorialRace starts only after the delay; startRaceForReal always passes 4 s.
	/// </summary>
	private IEnumerator initRace(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		FakeTutorialRace.getInstance().startRace();
	}
	public void waitForSomething(float time)
	{
		StartCoroutine(waitSomeTime(time));
	}
	/// <summary>
	/// For steps that only need to pause: after waitTime the tutorial advances by one step.
	/// </summary>
	private IEnumerator waitSomeTime(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
	}
	/// <summary>
	/// Fades the hud to opaque over 1 s, then returns to the main menu scene; exit passes 2 s.
	/// </summary>
	private IEnumerator returnToQG(float waitTime)
	{
		hud.SetActive(true);
		TweenAlpha.Begin(hud, 1.0f, 1f);
		yield return new WaitForSeconds(waitTime);
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
	}
	public void setTrafficLightButtonComponent(bool status)
	{
		tutorialButtonCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().enabled=status;
	}
	public void setTrafficLightFirstPart(bool status)
	{
		tutorialFirstPart.GetComponent<PerpetualMiniGameCheckPoint>().enabled = status;
		tutorialFirstPart.GetComponent<PerpetualMiniGameCheckPoint>().setRunning(status);
		// While the first part runs the skip button is hidden and disabled; it comes back when the
		// part is stopped.
		if(status)
		{
			showCloseButton(false);
		}
		else
		{
			showCloseButton(true);
		}
	}
	public void setTrafficLightSecondPart(bool status)
	{
		tutorialSecondPart.GetComponent<PerpetualMiniGameCheckPoint>().enabled = status;
		tutorialSecondPart.GetComponent<PerpetualMiniGameCheckPoint>().setRunning(status);
		// The second part hides the whole SkipManager object while it runs and shows it again when
		// stopped.
		if(status)
		{
			SkipManager.getInstance().gameObject.SetActive(false);
		}
		else
		{
			SkipManager.getInstance().gameObject.SetActive(true);
		}
	}
	public void setTrafficLightThirdPart(bool status)
	{
		tutorialThirdPart.GetComponent<PerpetualMiniGameCheckPoint>().enabled = status;
		tutorialThirdPart.GetComponent<PerpetualMiniGameCheckPoint>().setRunning(status);
		// Unlike the other parts, stopping the third part does not bring the SkipManager object
		// back.
		if(status)
		{
			SkipManager.getInstance().gameObject.SetActive(false);
		}
	}
	public void setTrafficLightCurveComponent(bool status)
	{
		tutorialCurveCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().enabled=status;
	}
	public void perpetualStart()
	{
		tutorialButtonCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().StartGame();
		StartCoroutine(perpetualButton(3f));
	}
	public void perpetualStartCurve()
	{
		tutorialCurveCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().StartGame();
		StartCoroutine(perpetualCurve(4f));
	}
	/// <summary>
	/// After waitTime the button mini-game counts as passed only with a score above 0.5; it is then
	/// reset and the tutorial steps on whether or not it passed.
	/// </summary>
	private IEnumerator perpetualButton(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if(tutorialButtonCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().ScoreVal>0.5)
		{
			result ++;
		}
		tutorialButtonCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().resetMiniGame();
		TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
	}
	/// <summary>
	/// Same flow with a lower bar of 0.4, so a score of 0.45 passes the curve but would fail the
	/// button.
	/// </summary>
	private IEnumerator perpetualCurve(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if(tutorialCurveCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().ScoreVal>0.4)
		{
			result++;
		}
		tutorialCurveCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().resetMiniGame();
		TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
	}
	public bool getAnimationState()
	{
		return animationState;
	}
	public void setAnimationState(bool status)
	{
		animationState=status;
	}
	/// <summary>
	/// Hand positions are local to its current parent and each move lasts 2 s; the behaviour
	/// position at x 350 also waits 1 s before moving.
	/// </summary>
	public void animateHandInButtonPosition()
	{
		manina.SetActive(true);
		iTween.MoveTo(manina, iTween.Hash("position", new Vector3(0.0f, 150.0f, -500.0f), "islocal", true, "time", 2.0f));
	}
	public void animateHandInCurvePosition()
	{
		manina.SetActive(true);
		iTween.MoveTo(manina, iTween.Hash("position", new Vector3(-300.0f, 150.0f, -500.0f), "islocal", true, "time", 2.0f));
	}
	public void animateHandInBehaviourPosition()
	{
		manina.SetActive(true);
		iTween.MoveTo(manina, iTween.Hash("position", new Vector3(350.0f, 150.0f, -500.0f), "islocal", true, "time", 2.0f,"delay",1.0f));
	}
	public void setFinishCollider(bool status)
	{
		FakeTutorialRace.getInstance().setFinishCollider(status);
	}
	/// <summary>
	/// Starts with the glow off, then after waitTime turns it back on and sets the flag so Update
	/// launches the next cycle.
	/// </summary>
	private IEnumerator simulateClick(float waitTime)
	{
		simulateClickController=false;
		hand_glow.SetActive(false);
		yield return new WaitForSeconds(waitTime);
		simulateClickController=true;
		hand_glow.SetActive(true);
	}
	public void resetMiniGame()
	{
		tutorialButtonCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().resetMiniGame();
		tutorialCurveCheckPoint.GetComponent<PerpetualMiniGameCheckPoint>().resetMiniGame();
	}
	public void setInformationWrapper(bool status)
	{
		raceHudWrapper.SetActive(status);
	}
	public void pauseRace()
	{
		FakeTutorialRace.getInstance().stopRace();
	}
	public void resumeRace()
	{
		FakeTutorialRace.getInstance().resumeRace();
	}
	public bool getCollisionDetected()
	{
		return FakeTutorialRace.getInstance().getCollisionDetected();	
	}
	public void restoreManinaParent()
	{
		manina.gameObject.transform.parent = maninaOriginalParent;
	}
	public void exit()
	{
		StartCoroutine(returnToQG(2f));
	}
	public void setButton1(bool value)
	{
		firstButton.SetActive(value);
	}
	public void setCurve1(bool value)
	{
		firstCurve.SetActive(value);
	}
	public void setBehaviour1(bool value)
	{
		firstBehaviour.SetActive(value);
	}
	/// <summary>
	/// Passes two callbacks to BehaviourManager.showButton: the first hides the tutorial, the
	/// second records the choice and steps the tutorial. bheCheck is captured per call, so repeated
	/// runs of the second callback advance the FSM only once for each showBehaviour.
	/// </summary>
	public void showBehaviour()
	{
		bool bheCheck=false;
		BehaviourManager.getInstance().showButton(
		delegate() {
			showTutorial(false);
		},
		delegate() {
			if(!bheCheck)
			{
				setBehaviourController(true);
				TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
				bheCheck=true;
			}
		});
	}
	public bool retBehaviourController()
	{
		return behaviourController;
	}
	public void setBehaviourController(bool val)
	{
		behaviourController=val;
	}
	public void setSimulateClickController(bool val)
	{
		simulateClickController=val;
	}
	public int getResult()
	{
		return result;
	}
	public void hideManina()
	{
		// The blink loop is started by name, so StopCoroutine by name ends a pending wait.
		StopCoroutine("simulateClick"); 
		simulateClickController=false;
		manina.SetActive(false);
		hand_glow.SetActive(false);
	}
}
