using UnityEngine;
using System.Collections;

/// <summary>
/// The button shown beside the simulator TVs: it slides in and out with them through its
/// TweenPosition, after a delay.
/// </summary>
public class skipDriverTrainingButton : MonoBehaviour
{
	public TweenPosition slide;

	public void AnimateNotificationEnter( float delay )
	{
		StartCoroutine( DelayAnimate( delay, true ) );
	}

	public void AnimateNotificationExit( float delay )
	{
		StartCoroutine( DelayAnimate( delay, false ) );
	}

	IEnumerator DelayAnimate( float delay, bool enter )
	{
		yield return new WaitForSeconds( delay );
		if( slide == null ) slide = GetComponent<TweenPosition>();
		slide.Play( enter );
	}
}
