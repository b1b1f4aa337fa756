using UnityEngine;

using common.model;

public class SimpleAnimator : MonoBehaviour
{
	public string animationName;

	// Use this for initialization
	void Start()
	{
		// The animation plays once on Start. Changing animationName later has no effect.
		gameObject.animation.Play( animationName );
	}
}
