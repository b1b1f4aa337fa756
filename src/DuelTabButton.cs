/*
 * Duel tab button that hides its background and whitens its label and icon when selected. It then
 * asks the duel level selection, if present, to refresh its tab, passing the random flag.
 */
using UnityEngine;

public class DuelTabButton : TabButton {
	public UILabel label;
	public GameObject bgSprite;
	public UISprite iconSprite;
	
	public bool random;
	
	private void setActiveGraphics (bool a) {
		bgSprite.SetActive(!a);
		label.color = a?Color.white:Color.grey;
		iconSprite.color = a?Color.white:Color.grey;
		this.active = a;
	}
	public override void setActiveButton(bool a) {
		setActiveGraphics(a);
		if (active && LevelSelectionManager.getInstance() != null)
			((DuelLevelSelectionManager)LevelSelectionManager.getInstance()).refreshDuelTab(random);			
	}
	
}
