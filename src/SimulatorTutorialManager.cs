/*
 * Pages through a minigame tutorial. InitTutorial resets to step 1 and builds its keys from the
 * lowercase type name. LoadStep sets the text, page counter and arrows and shows that step's
 * illustration. Stepping past either end hands control back to SimulatorManager.CloseHelp.
 */
using UnityEngine;
using common.model;

public class SimulatorTutorialManager : FinderBaseClass {
	SimulatorManager manager;
	MTrainingSession.SessionType type;

	int currentStep = 1;
	public int maxSteps = 2;
	string typeString = string.Empty;
	public string descriptionBase;

	public GameObject lastImageActived;

	public void InitTutorial(MTrainingSession.SessionType type, SimulatorManager simMan) {
		lastImageActived = null;
		currentStep = 1;
		typeString = type.ToString().ToLower();
		manager = simMan;

		LoadStep(currentStep);

		getLabel("TopBar/LeftAnchor/TitleResult").text = Translate.l("trainings.label."+typeString);
	}
	
	void LoadStep(int step) {
		getLabel ("CenterLeftAnchor/Description").text = Translate.l(descriptionBase+typeString+"."+step);
		getLabel ("PagesLabel").text = step + "/" + maxSteps;

		getGO ("ForwardButton").SetActive (step < maxSteps);
		getGO ("BackButton").SetActive (step > 1);

		// For curveAbility at step 2 this finds "CenterLeftAnchor/ill_curveability/2"; the
		// previous image is hidden so only one shows.
		GameObject illustrationObj = gameObject.transform.FindChild("CenterLeftAnchor/ill_"+typeString+"/"+step).gameObject;
		if(lastImageActived!=null) lastImageActived.SetActive(false);
		illustrationObj.SetActive(true);
		lastImageActived = illustrationObj;
	}

	public void Close() {
		lastImageActived.SetActive(false);
		manager.CloseHelp();
	}

	public void goForward() {
		currentStep++;
		if(currentStep > maxSteps) manager.CloseHelp();
		else LoadStep(currentStep);
	}
	
	public void goBack() {
		currentStep--;
		if(currentStep < 1) manager.CloseHelp();
		else LoadStep(currentStep);
	}
}
