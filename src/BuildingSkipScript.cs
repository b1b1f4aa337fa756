/*
 * Drives a building's skip button and also finds the Money label that shows the skip price. A
 * click plays the standard sound and runs onClickCallback when the button is enabled and has one.
 * Otherwise it plays the error sound. Setting disabled tints all four widgets.
 */
using UnityEngine;

public class BuildingSkipScript : FinderBaseClass {	

	public static string backgroundName = "Background";
	public static string imageName = "Image";
	public static string labelName = "Label";
	public static string amountName = "Money";

	public Building currentBuilding;

	public UISprite background;
	public UISprite image;
	public UILabel label;
	public UILabel amount;
	
	public Callback onClickCallback;
	
	public bool _disabled = false;
	
	//-------------------------------------

	private void Awake () {
		gameObject.tag = "MenuBuildings";
		background = getSprite(backgroundName);
		image = getSprite(imageName);
		label = getLabel(labelName);
		amount = getLabel(amountName);
	}
	
	private void OnClick() {
		// The standard sound plays only on this branch, so a blocked click gives only the error
		// sound.
		if ( !disabled && onClickCallback != null ){
			SoundManager.playFX(soundFX.buttonStandard);
			onClickCallback();
		} else {
			SoundManager.playFX(soundFX.buttonError);
		}
	}
	
	public bool disabled {
		get {
			return _disabled;
		}
		// Setting this before Awake runs would reach widgets that have not been found yet.
		set {
			_disabled = value;
			if ( value ) {
				setChildrenColor(Color.grey);
			} else {
				setChildrenColor(Color.white);
			}
		}
	}
	
	private BuildingSkipScript setChildrenColor(Color c) {
		background.color = c;
		image.color = c;
		label.color = c;
		amount.color = c;
		return this;
	}
	
}
