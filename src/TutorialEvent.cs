/*
 * Hosts a per-object tutorial state machine for a tappable event and turns press callbacks into
 * taps the machine can read. setTutorialEvent or setTutorialLabel must run before presses arrive,
 * since they create the machine and enable its per-frame Update. closeTutorialEvent hides the
 * tutorial and later destroys the shared manager's object.
 */
using UnityEngine;
using System.Collections;

public class TutorialEvent : MonoBehaviour {
	
	private TutorialFSM<TutorialEvent> mStateMachine;
	private bool mIsTapped;
	private bool mIsPressing;
	private string _eventName;
	private bool enableFSM;
	private bool mBackgroundTap;
	
	public string eventName 
	{
		get { return _eventName; }
		set { _eventName = value; }
	}
	
	public void setTapped(bool tap)
	{
		mIsTapped = tap;
	}
	
	public bool getTapped()
	{
		return mIsTapped;
	}
	
	/// <summary>
	/// Restarts the balloon's message counter at zero and shows the tutorial as soon as this object
	/// starts.
	/// </summary>
	void Start()
	{
		TutorialGeneralManager.getInstance().setMessageCounter(0);
		TutorialGeneralManager.getInstance().showTutorial(true);
		mIsTapped = false;
		mIsPressing = false;
		mBackgroundTap = true;
	}
	
	public void setTutorialEvent(TutorialGeneralStep<TutorialEvent> step, string eventName)
	{
		this.eventName = eventName;
		mStateMachine = new TutorialFSM<TutorialEvent>(this, step, new GlobalStateEvent());
		enableFSM = true;
	}
	public void Update()
	{
		if(enableFSM)
		mStateMachine.Update();
	}
	public void updateTutorialLabel()
	{
		gameObject.GetComponent<BalloonManager>().updateTutorialLabelOnEvent(eventName);
	}
	public void setTutorialLabel(string label)
	{
		gameObject.GetComponent<BalloonManager>().updateTutorialLabelOnMessageEvent(label);
		// Replaces any running machine with one that starts in MessageEvent, discarding the
		// previous state.
		mStateMachine = new TutorialFSM<TutorialEvent>(this, new MessageEvent(), new GlobalStateEvent());
		enableFSM = true;
	}
	public TutorialFSM<TutorialEvent> getFSM()
	{
		return mStateMachine;
	}
	/// <summary>
	/// mIsPressing makes a held press count once: the tap flag and the FSM's doUpdate are set only
	/// on the first down event, and releasing clears both press flags.
	/// </summary>
	void OnPress(bool isDown)
	{
		if (isDown && !mIsPressing)
		{
			mIsTapped = true;
			mIsPressing = true;
			getFSM().doUpdate=true;
		}
		if (!isDown)
		{
			mIsPressing = false;
			mIsTapped = false;
		}
		
	}
	public void closeTutorialEvent()
	{
		TutorialGeneralManager.getInstance().showTutorial(false);
		// The 3 s delay outlasts the 1.3 s hide animation before the manager's object is
		// destroyed.
		StartCoroutine(onCompleteAnimation(3f));
	}
	private IEnumerator onCompleteAnimation(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Destroy(TutorialGeneralManager.getInstance().gameObject);
	}
	/// <summary>
	/// The arrow and this object's collider follow state, so turning background taps off also stops
	/// presses reaching OnPress.
	/// </summary>
	public void setGlobalStateActivity(bool state)
	{
		mBackgroundTap = state;
		if(state)
		{
			TutorialGeneralManager.getInstance().showArrow();
			collider.enabled=true;
		}
		if(!state)
		{
			TutorialGeneralManager.getInstance().hideArrow();
			collider.enabled=false;
		}
			
	}
	public bool getGlobalStateActivity()
	{
		return mBackgroundTap;
	}
}
