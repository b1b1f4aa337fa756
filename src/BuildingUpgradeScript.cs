/*
 * Drives a building's upgrade button, which has an image, decoration, label, price label and
 * currency sprite. Awake finds these by name, using path-style names under Money for the price and
 * its sprite. Clicks run onClickCallback only while enabled, with the standard or error sound.
 * Setting disabled logs the new state and tints all six widgets grey or white.
 */
using UnityEngine;
using common.model;

public class BuildingUpgradeScript : FinderBaseClass {
	
	public static string backgroundName = "Background";
	public static string imageName = "Image";
	public static string decoName = "DecoSprite";
	public static string labelName = "Label";
	/// <summary>
	/// The slash-separated names look under the Money child for the price label and the currency
	/// sprite.
	/// </summary>
	public static string amountName = "Money/Amount";
	public static string moneyName = "Money/Sprite";
	public Building currentBuilding;
	
	public UISprite background;
	public UISprite image;
	public UISprite deco;
	public UILabel label;
	public UILabel amount;
	public UISprite money;
	
	public Callback onClickCallback;
	
	private bool _disabled = false;
	
	//-------------------------------------
	
	private void Awake () {
		gameObject.tag = "MenuBuildings";
		background = getSprite(backgroundName);
		image = getSprite(imageName);
		deco = getSprite(decoName);
		label = getLabel(labelName);
		amount = getLabel(amountName);
		money = getSprite(moneyName);
	}
	
	private void OnClick() {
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
		set {
			// Unlike the other building buttons, this one also logs each state change.
			_disabled = value;
			if ( value ) {
				Debug.Log("disabled");
				setChildrenColor(Color.grey);
			} else {
				Debug.Log("enabled");
				setChildrenColor(Color.white);
			}
		}
	}
	
	private BuildingUpgradeScript setChildrenColor(Color c) {
		background.color = c;
		image.color = c;
		deco.color = c;
		label.color = c;
		amount.color = c;
		money.color = c;
		return this;
	}
	
}
