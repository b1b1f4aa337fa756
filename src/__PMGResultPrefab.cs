using UnityEngine;
using System.Collections;

/// <summary>
/// Result popup for a perpetual mini-game: plays its tweens, then after a delay restores the race
/// HUD on parent and resets the mini-game.
/// </summary>
public class __PMGResultPrefab : MonoBehaviour {

	private FinderBaseClass finder;
	public PerpetualMiniGameCheckPoint parent;
	private Vector3 bgTextureStart = Vector3.zero;
	private Vector3 charTextureStart = Vector3.zero;

	public void initElements(Color color, string textureName, string txtTop, string txtBottom, bonusType BonusType) {

		// NB: upon instantiate their depth is set to same value of other nguielements, in this way
		//     they are behind other element of the HUD.
		// we set it to 0 (where other hud elements start)
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0);

		// The finder is cached on first use, so repeated initElements calls reuse the same lookup
		// component.
		if (this.finder == null) {
			this.finder = gameObject.GetComponent<FinderBaseClass>();
		}

		// Color elements
		this.finder.getSprite("bgTexture").color = color; 
		

		// Set and Animate main bg
		TweenPosition textPos = this.finder.getSprite("bgTexture").gameObject.GetComponent<TweenPosition>();
		// Resetting before Play makes the tween start from its first frame even when the popup is
		// reused.
		textPos.ResetToBeginning();
		textPos.Play(true);

		// Set and animate char texture
		this.finder.getTexture("charTexture").mainTexture = (Texture)Resources.Load("Textures/PMGChars/" + textureName);
		textPos = this.finder.getTexture("charTexture").gameObject.GetComponent<TweenPosition>();
		textPos.ResetToBeginning();
		textPos.Play(true);

		// Set relative offset of bonus prize
		switch (BonusType) 
		{
			// Time bonus puts the speech bubble lower (-0.9) than the condition bonuses (-0.6);
			// any other type keeps the anchor's current offset.
			case bonusType.time:
				this.finder.getGO("fumetto").gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.15f, -0.9f);
				break;
			case bonusType.carCond:
				this.finder.getGO("fumetto").gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.15f, -0.6f);
				break;
			case bonusType.driverCond:
				this.finder.getGO("fumetto").gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.15f, -0.6f);
				break;
			default:
				// bonus type not found (we skip anchor)

				break;
		}

		// Set and animate fumetto
		this.finder.getLabel("fumetto/bonusPhrase").text = txtTop;
		this.finder.getLabel("fumetto/bonusResult").text = txtBottom;
		TweenScale textScale = this.finder.getGO("fumetto").gameObject.GetComponent<TweenScale>();
		textScale.ResetToBeginning();
		textScale.Play(true);

		// Good to go! Start Animation
		StartCoroutine(deleteMe(2.5f));
	}

	/// <summary>
	/// Runs 2.5 s after initElements; it hands the HUD back to the race, so parent must be set
	/// before initElements is called.
	/// </summary>
	IEnumerator deleteMe(float s = 0) {

		yield return new WaitForSeconds(s);

		// Layer 11 and the reactivated HUD parts undo what was hidden while the mini-game ran;
		// resetMiniGame comes after them.
		this.parent.HUDContainer.layer = 11;
		NGUIManager.getInstance().DriverTimingsHUDWrapper.SetActive(true);
		this.parent.percentage.gameObject.SetActive(true);
		this.parent.superScore.alpha = 1f;
		this.parent.multiplicator.alpha = 1f;
		RaceNotificationManager.getInstance().gameObject.SetActive(true);
		this.parent.resetMiniGame();



		// Set depth to 10000
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 10000f);
	}
}
