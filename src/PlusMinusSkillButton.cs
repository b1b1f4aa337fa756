/*
 * Plus or minus button for a skill in the component modal, recognized by its GameObject name. It
 * swaps between idle and pressed sprites for its kind and greys itself and its children when
 * disabled. On click it reports its parent's name and action to the modal, or plays the error
 * sound.
 */
using UnityEngine;

public class PlusMinusSkillButton : MonoBehaviour {


    private bool _disabled = false;
    public string plusIdleSpriteName = "btn-update-skill-plz";
    public string plusClickSpriteName = "btn-add-skill-plz-selected";
    public string minusIdleSpriteName = "btn-remove-skill-plz";
    public string minusClickSpriteName = "btn-remove-skill-plz-selected";
	public UISprite bgSprite;


    private ComponentModalMain currentModal;
    private string parent = string.Empty;
    private string action = string.Empty;

    public bool disabled
    {
        get { return _disabled; }
        set
        {
            _disabled = value;
            if (value)
            {
                bgSprite.color = Color.grey;
                setChildrenColor(Color.grey);
            }
            else
            {
                bgSprite.color = Color.white;
                setChildrenColor(Color.white);
            }
        }
    }
    

    void Awake(){
    	// Awake replaces any bgSprite set in the inspector with the sprite on this GameObject.
    	bgSprite = gameObject.GetComponent<UISprite>();
    }

    void Start()
    {
         currentModal = ComponentModalMain.getInstance();
		 parent = transform.parent.name; 

		// Any other name leaves action empty, and OnPress then changes no sprite.
		if(name == "PlusButton"){
			action = "plus";
		}
		else if(name == "MinusButton"){
			action = "minus";
		}
    }
	
	void  OnPress (bool isDown)
	{
		if(!disabled){
			if(name == "PlusButton"){
				if(isDown){
					bgSprite.spriteName = plusClickSpriteName; 
	
				}
				else{
					bgSprite.spriteName = plusIdleSpriteName;
	
				}
			}
			else if (name == "MinusButton"){
				if(isDown){
					bgSprite.spriteName = minusClickSpriteName; 
	
				}
				else{
					bgSprite.spriteName = minusIdleSpriteName;
	
				}
			}
		}
	}
	
    /// <summary>
    /// Clicks while disabled still reach this method, so they play the error sound instead of doing
    /// nothing.
    /// </summary>
    void OnClick()
    {
        if (!disabled){
			SoundManager.playFX(soundFX.buttonStandard);
            currentModal.plusMinusButtonClick(parent, action);
        }
        else
        {
            SoundManager.playFX(soundFX.buttonError);
        }
    }

    PlusMinusSkillButton setChildrenColor(Color c)
    {

        foreach (UISprite sprite in GetComponentsInChildren<UISprite>())
        {
            sprite.color = c;
        }

        foreach (UILabel label in GetComponentsInChildren<UILabel>())
        {
            label.color = c;
        }
        return this;
    }
}
