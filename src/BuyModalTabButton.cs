/*
 * Tab for the buy modal that swaps its sprites and label colour. When activated, it becomes its
 * group's current tab and switches the modal to credits or not.
 */
using UnityEngine;

public class BuyModalTabButton : TabButton
{
	public UILabel label;
	public GameObject bgSprite;
	public GameObject bottomSprite;
	public bool credits;
	
	public override void setActiveButton (bool a)
	{
		bgSprite.SetActive(!a);
		bottomSprite.SetActive(a);
		label.color = a ? Color.black : Color.white;
		active = a;
		
		if ( active ) {
			TabButton.setCurrentButton(this.tabGroup, this);
			MonoSingleton<BuyModalMain>.instance.setActiveTab(credits);
		}
	}
}
