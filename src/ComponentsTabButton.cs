/*
 * Tab button for the component modal. When selected it swaps its background, bottom-bar and icon
 * sprites and darkens its label, then asks the component modal to show the tab for its component
 * type.
 */
using UnityEngine;
using common.model;

	public class ComponentsTabButton : TabButton {
		public UILabel label;
		public GameObject bgSprite;
		public GameObject bottomSprite;
		public GameObject iconSelectedSprite;
		public GameObject iconNoSelectedSprite;
		public MQRComponent.CompType CompType;
		
		private void setActiveGraphics (bool a) {
			bgSprite.SetActive(!a);
			bottomSprite.SetActive(a);
			iconSelectedSprite.SetActive(a);
			iconNoSelectedSprite.SetActive(!a);
			label.color = a?Color.black:Color.white;
			this.active = a;
		}
		public override void setActiveButton(bool a) {
			setActiveGraphics(a);
			if (active)
				ComponentModalMain.getInstance().refreshComponentTab(CompType);
		}
	}
