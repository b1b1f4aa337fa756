/*
 * State machine for a tutorial owner. The constructor enters the initial state before registering
 * itself as the static instance. Update runs the global state on every call, but the current state
 * only while doUpdate is set. changeState exits the old state before entering the new one.
 */
using UnityEngine;

public class TutorialFSM<T>
{
	//singletone
	private static TutorialFSM<T> instance;
	
	//The State machine owner
	private T Guy;
	
	//Different state for FSM
	//It's implicit that previousState is a FSM State
	private TutorialGeneralStep<T> mCurrentState;
	/// <summary>
	/// This is overwritten on every change, so two reverts in a row swap back and forth between the
	/// same two states.
	/// </summary>
	private TutorialGeneralStep<T> mPreviousState;
	private TutorialGeneralStep<T> mGlobalState;
	
	public bool doUpdate;

	
	public TutorialFSM (T guy, TutorialGeneralStep<T> initialState, TutorialGeneralStep<T> globalState)
	{
		this.Guy= guy;
		this.changeState(initialState);
		this.mGlobalState = globalState;
		instance = this;
	}
	
	public static TutorialFSM<T> getInstance(){
		return instance;
	}
	
	public void Update() 
	{
		if (mGlobalState != null)
			mGlobalState.onUpdate(Guy);
		
		if (doUpdate && mCurrentState != null)
		{
			mCurrentState.onUpdate(Guy);
			// Clearing this after one run means each forceOneStep or tap gives a single step
			// update.
			doUpdate = false;
		}
	}
	
	public void changeState(TutorialGeneralStep<T> newState)
	{
		mPreviousState = mCurrentState;
		
		if (mCurrentState != null)
		{
			mCurrentState.onExit(Guy);
			mCurrentState = null;
		}
		
		mCurrentState = newState;
		if (mCurrentState != null)
		{
			mCurrentState.onEnter(Guy);
		}
	}
	
	public void revertToPreviousState()
	{
		if (mPreviousState != null)
			this.changeState(mPreviousState);
	}
	
	public void deleteFSM(){
		instance=null;
	}
	
	public void forceOneStep()
	{
		doUpdate = true;	
	}
}
