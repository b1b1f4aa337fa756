/*
 * Drives a building menu button whose background, image and label are found by child name in
 * Awake. A click runs onClickCallback only while the button is enabled and has a callback;
 * otherwise it plays the error sound. Setting disabled tints those three widgets grey or white.
 */
using UnityEngine;

public class BuildingDetailsScript : FinderBaseClass {
	
	public static string backgroundName = "Background";
	public static string imageName = "Image";
	public static string labelName = "Label";
	
	public Building currentBuilding;
	
	public UISprite background;
	public UISprite image;
	public UILabel label;
	public UISprite amount;
	
	public Callback onClickCallback;
	
	public bool _disabled = false;
	
	//-------------------------------------
	
	private void Awake () {
		gameObject.tag = "MenuBuildings";
		background = getSprite(backgroundName);
		image = getSprite(imageName);
		label = getLabel(labelName);
	}
	
	private void OnClick() {
		// A missing callback is handled like a disabled button and plays the error sound.
		if ( !disabled && onClickCallback != null ){
			onClickCallback();
		} else {
			SoundManager.playFX(soundFX.buttonError);
		}
	}
	
	public bool disabled {
		get {
			return _disabled;
		}
		// setChildrenColor uses the widgets found in Awake, so disabled must not be set before
		// Awake.
		set {
			_disabled = value;
			if ( value ) {
				setChildrenColor(Color.grey);
			} else {
				setChildrenColor(Color.white);
			}
		}
	}
	
	private BuildingDetailsScript setChildrenColor(Color c) {
		background.color = c;
		image.color = c;
		label.color = c;
		return this;
	}
}
