/*
 * Base tutorial manager that slides the angie texture on and off screen and controls the speech
 * balloon, skip button and full-screen hud overlay. A static instance set in Awake and cleared in
 * OnDestroy lets other tutorial classes reach whichever manager is live. Balloon text and the
 * message counter are delegated to the BalloonManager on the balloon object. Show and hide use
 * iTween tweens, with coroutines that set angieCompleteAnimation after each tween's duration; the
 * exit confirmation swaps the normal balloon for exitBalloon over a dimmed hud.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGeneralManager : FinderBaseClass {

	public GameObject hud;
	public GameObject balloon;
	public GameObject exitBalloon;
	public GameObject mTapSpace;
	public UITexture angie;
	public GameObject skipButton;
	private bool angieIsOut;
	private bool angieCompleteAnimation;

	protected static TutorialGeneralManager instance;
	
	public static TutorialGeneralManager getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Slides angie in by tweening its anchor's x offset from -0.5 to 0 over 0.6 s through
	/// onUpdateAnimation, and grows the balloon to 0.8 scale after a 0.7 s delay when withBalloon
	/// is set.
	/// </summary>
	private void showAngie(bool withBalloon = true)
	{
		balloon.GetComponentInChildren<UILabel>().enabled=true;
		iTween.ValueTo(gameObject, iTween.Hash("from", -0.5f, "to", 0f ,"islocal", true, "time", 0.6f, "onupdate", "onUpdateAnimation")) ;
		if (withBalloon)
			iTween.ScaleTo(balloon.gameObject, iTween.Hash("scale", new Vector3(0.8f,0.8f,0.8f), "islocal", true, "time", 0.5f, "delay", 0.7f));
		StartCoroutine(onCompleteShowAnimation(0.6f));
		angieIsOut = true;
	}

	/// <summary>
	/// Called by name from iTween on each tween update; the y offset stays fixed at -0.05.
	/// </summary>
	private void onUpdateAnimation(float val)
	{
		angie.GetComponent<UIAnchor>().relativeOffset = new Vector2(val, -0.05f);
	}

	private IEnumerator onCompleteAnimation(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		angieCompleteAnimation = true;
	}
	private IEnumerator onCompleteShowAnimation(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		angieCompleteAnimation = true;
		showCloseButton(true);
	}

	/// <summary>
	/// Reverse of showAngie: the balloon shrinks first, then the slide out starts after 0.7 s and
	/// lasts 0.6 s, which is why completion is flagged after 1.3 s.
	/// </summary>
	private void hideAngie(bool withBalloon = true)
	{
		balloon.GetComponentInChildren<UILabel>().enabled=false;
		if (withBalloon)
			iTween.ScaleTo(balloon.gameObject, iTween.Hash("scale", new Vector3(0.001f,0.001f,0.001f), "islocal", true, "time", 0.5f));
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", -0.5f ,"islocal", true, "time", 0.6f, "delay", 0.7f, "onupdate", "onUpdateAnimation"));
		showCloseButton(false);
		StartCoroutine(onCompleteAnimation(1.3f));
		angieIsOut = false;
	}

	public bool getAngieCompleteAnimation()
	{
		return angieCompleteAnimation;
	}
	public void enableTapSpace(bool status)
	{
		if (mTapSpace != null)
			mTapSpace.gameObject.SetActive(status);
	}

	public UILabel getTutorialLabel()
	{
		return balloon.GetComponent<BalloonManager>().getTutorialLabel();
	}

	public void updateTutorialLabel()
	{
		balloon.GetComponent<BalloonManager>().updateTutorialLabel();
	}
	
	/// <summary>
	/// Stopping tweens on both objects first keeps a running show or hide from fighting the new
	/// one. The completion flag is cleared after the animation starts and set again by the matching
	/// coroutine, 0.6 s later on show and 1.3 s on hide.
	/// </summary>
	public void showTutorial(bool status)
	{
		if (status) {
			iTween.Stop (balloon.gameObject);	
			iTween.Stop (gameObject);	
			showAngie();
			angieCompleteAnimation=false;
		}
		if (!status) {
			iTween.Stop (gameObject);	
			iTween.Stop (balloon.gameObject);	
			hideAngie();
			angieCompleteAnimation=false;
		}
			balloon.collider.enabled = status;
	}
	
	public void setAngieTexture(string path)
	{
		angie.mainTexture = (Texture2D) Resources.Load(path, typeof(Texture2D));	
	}

	public void setMessageCounter(int counter)
	{
		balloon.GetComponent<BalloonManager>().setMessageCounter(counter);
	}

	public void incrementMessageCounter()
	{
		balloon.GetComponent<BalloonManager>().incrementMessageCounter();
	}

	public void decrementMessageCounter()
	{
		balloon.GetComponent<BalloonManager>().decrementMessageCounter();
	}

	public int getMessageCounter()
	{
		return balloon.GetComponent<BalloonManager>().getMessageCounter();
	}

	public void showArrow()
	{
		balloon.GetComponent<BalloonManager>().showArrow();
	}

	public void hideArrow()
	{
		balloon.GetComponent<BalloonManager>().hideArrow();
	}
	/// <summary>
	/// Hides the skip sprite and disables its collider together so it cannot be pressed while
	/// invisible; does nothing when no skip button is assigned.
	/// </summary>
	public void showCloseButton(bool status)
	{
		if(skipButton!=null)
		{
			skipButton.GetComponent<UISprite>().enabled=status;
			skipButton.GetComponent<UISprite>().collider.enabled=status;
		}
	}
	private IEnumerator exitTutorial(float waitTime)
	{
		if(hud!=null)
			TweenAlpha.Begin(hud, 1.0f, 1f);
		yield return new WaitForSeconds(waitTime);
	}
	/// <summary>
	/// Fades the hud in when one is assigned, requests the main menu scene and resets the message
	/// counter to zero.
	/// </summary>
	public void exitTutorial()
	{
		StartCoroutine(exitTutorial(3f));
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		setMessageCounter(0);
	}
	public void showExitConfirmation()
	{
		StartCoroutine(showExitConfirmationYield(0.5f));
	}
	
	public void hideExitConfirmation()
	{
		StartCoroutine(hideExitConfirmationYield(0.5f));
	}
	
	/// <summary>
	/// If angie is hidden she slides in without the balloon and angieIsOut is reset to false, so
	/// hideExitConfirmationYield later slides her out again and the balloon is left alone; if she
	/// was already out, the balloon shrinks instead. Then, over a half-dimmed hud, the normal
	/// balloon is swapped for exitBalloon, which grows to 0.8.
	/// </summary>
	private IEnumerator showExitConfirmationYield(float waitTime)
	{
		if (!angieIsOut)
		{
			showAngie(false);
			angieIsOut = false;
			Debug.Log("Entro qui");
		}
		if (angieIsOut)
			iTween.ScaleTo(balloon.gameObject, iTween.Hash("scale", new Vector3(0.001f,0.001f,0.001f), "islocal", true, "time", waitTime));
		if (hud != null)
		{
			hud.SetActive(true);
			hud.collider.enabled=true;
			TweenAlpha.Begin(hud, 0.5f, 0.5f);
		}
		yield return new WaitForSeconds(waitTime);
		balloon.SetActive(false);
		exitBalloon.SetActive(true);
		balloon.collider.enabled = false;
		iTween.ScaleTo(exitBalloon, iTween.Hash("scale", new Vector3(0.8f,0.8f,0.8f), "islocal", true, "time", waitTime));
	}
	
	/// <summary>
	/// Undoes the confirmation: exitBalloon shrinks, the hud fades out and is switched off after
	/// waitTime, and the normal balloon returns, growing back to 0.8 only if angie was already out
	/// before the confirmation.
	/// </summary>
	private IEnumerator hideExitConfirmationYield(float waitTime)
	{
		if (!angieIsOut)
		{
			hideAngie(false);
			angieIsOut = false;
		}
		iTween.ScaleTo(exitBalloon, iTween.Hash("scale", new Vector3(0.001f,0.001f,0.001f), "islocal", true, "time", waitTime));
		if (hud!=null)
		{
			TweenAlpha.Begin(hud, 0.5f, 0f);
			yield return new WaitForSeconds(waitTime);
			hud.SetActive(false);
			hud.collider.enabled=false;
		}
		balloon.SetActive(true);
		exitBalloon.SetActive(false);
		balloon.collider.enabled = true;
		if (angieIsOut)
			iTween.ScaleTo(balloon.gameObject, iTween.Hash("scale", new Vector3(0.8f,0.8f,0.8f), "islocal", true, "time", waitTime));
	}
}
