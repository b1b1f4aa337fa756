using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the menu scenes' camera managers (on the camera object): camera flights between two
/// transforms and the full-screen backdrop fade. Each subclass sets the shared instance in Awake
/// and clears it in OnDestroy.
/// </summary>
public class MenuCameraManager : MonoBehaviour
{
	protected static MenuCameraManager instance;

	public UISprite bgSprite;

	public Transform StartTransform;
	public Transform StartTargetTransform;

	protected float targetOpacity;

	public static MenuCameraManager getInstance()
	{
		return instance;
	}

	/// <summary>
	/// Puts the camera at from, then moves and turns it to to over time seconds. When it arrives,
	/// onComplete is sent to onCompleteTarget (when both are given). A flight still running is
	/// stopped first.
	/// </summary>
	public void moveCamera( Transform from, Transform to, float time, GameObject onCompleteTarget = null, string onComplete = "" )
	{
		// Read before the camera moves: from may be the camera's own transform.
		Vector3 startPosition = from.position;
		Quaternion startRotation = from.rotation;
		Vector3 endPosition = to.position;
		Vector3 endAngles = to.eulerAngles;

		iTween.Stop( gameObject );
		transform.position = startPosition;
		transform.rotation = startRotation;

		Hashtable move = iTween.Hash( "position", endPosition, "time", time, "easetype", iTween.EaseType.easeInOutQuad );
		if( onCompleteTarget != null && !string.IsNullOrEmpty( onComplete ) )
		{
			move.Add( "oncomplete", onComplete );
			move.Add( "oncompletetarget", onCompleteTarget );
		}
		iTween.MoveTo( gameObject, move );
		iTween.RotateTo( gameObject, iTween.Hash( "rotation", endAngles, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
	}

	/// <summary>
	/// Fades the backdrop from its current alpha to opacity over time seconds; at 0 it is hidden
	/// when the fade ends (OnCompleteFade). beforeSceneChange is set by the callers that fade to
	/// black before leaving the scene; the fade itself is the same.
	/// </summary>
	public void fadeBackground( float opacity, float time, bool beforeSceneChange = false )
	{
		bgSprite.gameObject.SetActive( true );
		TweenAlpha ta = UITweener.Begin<TweenAlpha>( bgSprite.gameObject, time );
		// Starting from the current alpha lets a new fade continue from one still running.
		ta.from = ta.alpha;
		ta.to = opacity;
		ta.callWhenFinished = "OnCompleteFade";
		ta.eventReceiver = this.gameObject;
		targetOpacity = opacity;
	}

	public void OnCompleteFade()
	{
		if( targetOpacity == 0f )
			bgSprite.gameObject.SetActive( false );
	}
}
