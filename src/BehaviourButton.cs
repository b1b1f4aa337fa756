/*
 * Implements a radio-style group of buttons, each choosing one driver behaviour. Every live button
 * sits in a shared static list from Awake until OnDestroy. Selecting a button, by pressing it or
 * by starting with clicked set, clears the highlight on every listed button and highlights this
 * one. It also plays a sound and passes driverBehavior to the possible car. It then fades the
 * shared title, description and colour sprite out. Each fade-out tween calls OnTextFadedOut on
 * this button, which writes in the new behaviour's text and colour and fades them back in.
 */
using UnityEngine;
using System.Collections.Generic;
using common.model;

public class BehaviourButton : FinderBaseClass {
	
	public bool clicked = false;
	public int driverBehavior;
	
	public string bgSpriteName = "beh_bg_sprite";
	public string fxSpriteName = "beh_fx_sprite";
	public string SpriteName = "beh_sprite";
	public UISprite currentBehaviourSprite;
	public UITexture currentBehaviourTextSprite;
	public UILabel currentBehaviourLabel;
	public UILabel currentBehaviourText;
	
	private UISprite bgSprite;
	private UISprite fxSprite;
	private UISprite Sprite;
	
	/// <summary>
	/// Colours are RGB components given on a 0–255 scale and divided by 255. They are shared by
	/// every button and used only as the highlight state of bgSprite.
	/// </summary>
	private static Color activeColor = new Color(7.0f/255.0f, 62.0f/255.0f, 0.0f/255.0f);
	private static Color idleColor = new Color(0.0f/255.0f, 0.0f/255.0f, 0.0f/255.0f);

	/// <summary>
	/// Shared by all buttons, so that selecting one can clear the others.
	/// </summary>
	private static List<BehaviourButton> instances = new List<BehaviourButton>();
	
	private bool Clicked {
		get { 
			return clicked;
		}
		// Reads bgSprite and fxSprite, so it needs Awake to have found them. That holds for every
		// listed button, because only Awake adds buttons to the list.
		set{
			if (value) {
				bgSprite.color = activeColor;
			} else {
				bgSprite.color = idleColor;
			}
			fxSprite.gameObject.SetActive(value);
			clicked = value;
		}
	}
	
	private void Awake () {
		// Each button is listed at most once. A child sprite is looked up by name only while its
		// field is still null.
		if (!instances.Contains(this)) {
			instances.Add(this);
		}
		if (bgSprite == null) {
			bgSprite = getSprite(bgSpriteName);
		}
		if (fxSprite == null) {
			fxSprite = getSprite(fxSpriteName);
		}
		if (Sprite == null) {
			Sprite = getSprite(SpriteName);
		}
	}
	
	private void Start () {
		// Buttons marked clicked start selected. If several are marked, the last Start to run
		// wins, because each setClicked clears every other button.
		if (clicked) {
			setClicked();
		}
	}
	
	public BehaviourButton setClicked () {
		// Clears all buttons first, this one included, then sets this one, so exactly one listed
		// button ends highlighted.
		foreach (BehaviourButton button in instances) {
			button.Clicked = false;
		}
		this.Clicked = true;
		SoundManager.playFX(soundFX.radioComunication);
        ChiefMechanic.getInstance().getPossibleCar().setDriverBehavior(driverBehavior);
		currentBehaviourSprite.spriteName = Sprite.spriteName;
		
		// Fades the shared widgets to alpha 0 over 0.25 s, with this button as the event receiver.
		// The new text therefore shows only after OnTextFadedOut runs for this button.
		fadeGameObject(this.gameObject,currentBehaviourText.gameObject, 0f, 0.25f);
		fadeGameObject(this.gameObject,currentBehaviourLabel.gameObject, 0f, 0.25f);
		fadeGameObject(this.gameObject,currentBehaviourTextSprite.gameObject, 0f, 0.25f);

		return this;
	}

	private void OnPress(bool isDown) {
		// Ignores the release and any press on the button already selected, so neither the sound
		// nor the fade repeats.
		if (isDown && !clicked) {
			setClicked();
		}
	}
	
	private void OnDestroy () {
		if (instances.Contains(this)) {
			instances.Remove(this);
		}
	}

	
	/// <summary>
	/// Maps behaviours 0 to 4 to a colour. Any other value keeps the starting value, which equals
	/// case 1. For example, 7 gives the same colour as 1.
	/// </summary>
	private static Color getBehaviourTextColor(int driverBehaviour) {
		int c = 0x183A08;
		
		switch (driverBehaviour) {
		case 0: c = 0x0B344E; break;
		case 1: c = 0x183A08; break;
		case 2: c = 0x454012; break;
		case 3: c = 0x4F2D0E; break;
		case 4: c = 0x481414; break;
		}
		return Utils.HexToColor(c);
	}
	
	/// <summary>
	/// The label and the description below fall back to the "normal" keys, the same keys as case 1,
	/// for any value outside 0 to 4.
	/// </summary>
	private static string getBehaviourLabel (int driverBehaviour) {
		string t = Translate.l("modal.regulation.driver.normal");
		
		switch (driverBehaviour) {
		case 0: t = Translate.l("modal.regulation.driver.conservative"); break;
		case 1: t = Translate.l("modal.regulation.driver.normal"); break;
		case 2: t = Translate.l("modal.regulation.driver.pushCurves"); break;
		case 3: t = Translate.l("modal.regulation.driver.pushStraights"); break;
		case 4: t = Translate.l("modal.regulation.driver.pushOvertaking"); break;
		}
		
		return t;
	}
	
	private static string getBehaviourText (int driverBehaviour) {
		string t = Translate.l("modal.regulation.driver.normal.description");
		
		switch (driverBehaviour) {
		case 0: t =  Translate.l("modal.regulation.driver.conservative.description"); break;
		case 1: t = Translate.l("modal.regulation.driver.normal.description"); break;
		case 2: t = Translate.l("modal.regulation.driver.pushCurves.description"); break;
		case 3: t = Translate.l("modal.regulation.driver.pushStraights.description"); break;
		case 4: t = Translate.l("modal.regulation.driver.pushOvertaking.description"); break;
		}
		
		return t;
	}
	
	private static void fadeGameObject(GameObject receiver,GameObject go,float opacity,float duration){
		// Starts from the widget's current alpha, so a fade that restarts mid-way does not jump.
		// An opacity of 0 or less names the fade-out callback; anything else names the fade-in
		// one.
		TweenAlpha tween = UITweener.Begin<TweenAlpha>(go,duration);
		tween.from = tween.value;
		tween.to = opacity;
		if(opacity<=0f){
			tween.callWhenFinished = "OnTextFadedOut";
		}else{
			tween.callWhenFinished = "OnTextFadedIn";			
		}
		tween.eventReceiver = receiver;			
	}
	
	/// <summary>
	/// Receives the name set on each of the three fade-out tweens, so it can run once per finished
	/// tween. Each run writes the same values and restarts the fade-in to alpha 1 over 0.25 s.
	/// </summary>
	public BehaviourButton OnTextFadedOut(){
		currentBehaviourTextSprite.color = getBehaviourTextColor(driverBehavior);
		currentBehaviourText.text = getBehaviourText(driverBehavior);
		currentBehaviourLabel.text = getBehaviourLabel(driverBehavior);
		fadeGameObject(this.gameObject,currentBehaviourText.gameObject, 1f, 0.25f);
		fadeGameObject(this.gameObject,currentBehaviourLabel.gameObject, 1f, 0.25f);
		fadeGameObject(this.gameObject,currentBehaviourTextSprite.gameObject, 1f, 0.25f);			
		return this;
	}
	
	/// <summary>
	/// Receives the name set on the fade-in tweens and does nothing further.
	/// </summary>
	public BehaviourButton OnTextFadedIn(){
		return this;
	}
	
}
