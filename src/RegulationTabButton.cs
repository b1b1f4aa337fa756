using UnityEngine;

	/// <summary>
	/// Tab button for one tab of the regulations screen (driver, engine, chassis, tyres); only the
	/// active tab asks the regulation manager to show it.
	/// </summary>
	public class RegulationTabButton : TabButton {
		public RegulationManager.RegulationTab tab;

		public override void setActiveButton(bool a) {
			this.active = a;
			if (active)
				RegulationManager.getInstance().refreshComponentTab(tab);
		}
	}
