/*
 * Animates a multiplier label: create puts it over the followed label, under that label's parent,
 * at double its scale. Update then shrinks it linearly for animDuration seconds and deactivates
 * it.
 */
using UnityEngine;

public class PMGMultiplicator : MonoBehaviour {

	private GameObject gameObjectToFollow;
	private Transform myTransform;
	private bool isTweening;
	private UILabel label;
	public float animDuration = 1f;
	private Vector3 animationStep;

	private bool toAnimate = true;
	private float animationEndTime;

	public void create(GameObject parent, int num){
		gameObjectToFollow = parent;
		if (label == null) 
			label = gameObject.GetComponent<UILabel>();
		
		if (myTransform == null)
			myTransform = transform;
		
		label.text = " x" + num;
		myTransform.parent = gameObjectToFollow.transform.parent;
		myTransform.position = gameObjectToFollow.transform.position;
		myTransform.localScale = gameObjectToFollow.transform.localScale*2;

		toAnimate = true;
		// Shrink per second: with a followed scale of 1 and a duration of 1, the label goes from 2
		// back toward 1 in one second.
		animationStep = (myTransform.localScale - gameObjectToFollow.transform.localScale)/animDuration;
		animationEndTime = Time.time+animDuration;
	}

	void Update () {
		if(toAnimate){
			if(Time.time - animationEndTime<0){
				myTransform.localScale -= animationStep*Time.deltaTime;
			}else{
				toAnimate = false;
				gameObject.SetActive(false);
			}
		}
	}
}
