/*
 * Button whose background sprite switches to a pressed sprite while held. When disabled it greys
 * itself and every child sprite and label. Subclasses reuse the disabled flag to gate their own
 * click handling.
 */
using UnityEngine;

public class CustomButton : FinderBaseClass {
	public UISprite bgSprite;
	public string idleSpriteName = "btn-green-general";
	public string clickSpriteName = "btn-green-general-hover";


	public bool customColor;
	public Color color;
	
	public bool _disabled;
	
	public bool disabled {
		get{return _disabled;}
		set{
			_disabled = value;
			if(value){
				bgSprite.color = Color.gray;
				setChildrenColor(Color.gray);
			}
			else{
				bgSprite.color = Color.white;
				setChildrenColor(Color.white);
			}
		}
	}
	
	public void Awake(){
		
		// The sprite set in the scene becomes the idle sprite, replacing the field's default.
		// Reassigning disabled applies its colors at startup.
		idleSpriteName = bgSprite.spriteName;
		disabled = _disabled;
		
		if(customColor){
			idleSpriteName = "btn-neutro";
			clickSpriteName = "btn-neutro-hover";
			bgSprite.spriteName = idleSpriteName;
			bgSprite.color = _disabled ? Color.gray : color;
			bgSprite.alpha = 1.0f;
		}
	}
	
	public void  OnPress (bool isDown)
	{
		if(!disabled){
			if(isDown){
				bgSprite.spriteName = clickSpriteName;
			}
			else{
				bgSprite.spriteName = idleSpriteName;
			}
		}
	}
	
	CustomButton setChildrenColor(Color c){
		
		foreach(UISprite sprite in GetComponentsInChildren<UISprite>()){
			sprite.color = c;
		}
		
		foreach(UILabel label in GetComponentsInChildren<UILabel>()){
			label.color = c;
		}
		
		return this;
	}
}
