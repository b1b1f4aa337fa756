/*
 * Controls the simulator's panels: intro, tutorial, one panel per minigame type and results. Every
 * show or hide goes through TogglePanel, which fades a panel in from zero alpha. The results panel
 * is filled through its FinderBaseClass using child paths. It shows remaining tries per type,
 * enables replay buttons and colours the last result with the red and green fields set up in
 * Awake.
 */
using UnityEngine;
using common.model;

public class SimulatorGUIManager : MonoBehaviour {
	public UIPanel introPanel;
	public UIPanel explanationsPanel;
	public UIPanel dragRaceGamePanel;
	public UIPanel overtakeGamePanel;
	public UIPanel curveGamePanel;
	public UIPanel resultsPanel;

	Color red;
	Color green;
	
	/// <summary>
	/// Only the intro panel is left in its scene state; all the others start hidden.
	/// </summary>
	void Awake() {
		red = Utils.HexToColor(13241112,1f);
		green = Utils.HexToColor(4304914,1f);
		explanationsPanel.gameObject.SetActive(false);
		dragRaceGamePanel.gameObject.SetActive(false);
		overtakeGamePanel.gameObject.SetActive(false);
		curveGamePanel.gameObject.SetActive(false);
		resultsPanel.gameObject.SetActive(false);
	}

	public void ToggleIntroUI(bool active) {
		// The intro fades in over two seconds when shown; when hidden the duration is not used,
		// since TogglePanel only tweens on activation.
		float speed = active ? 2f : 0.5f;
		TogglePanel(introPanel, active, speed);
	}
	
	public GameObject ToggleHelpUI(bool active) {
		TogglePanel(explanationsPanel, active, 0.5f);
		return explanationsPanel.gameObject;
	}

	public void ToggleResultsUI(bool active) {
		TogglePanel(resultsPanel, active, 0.5f);
	}

	/// <summary>
	/// Session types other than the three listed match no case, and no panel is toggled.
	/// </summary>
	public void ToggleMiniUI(MTrainingSession.SessionType miniType, bool active) {
		switch(miniType) {
			case MTrainingSession.SessionType.curveAbility:
				TogglePanel(curveGamePanel, active, 0.5f);
			break;
			case MTrainingSession.SessionType.straightAbility:
				TogglePanel(dragRaceGamePanel, active, 0.5f);
			break;
			case MTrainingSession.SessionType.overtackingAbility:
				TogglePanel(overtakeGamePanel, active, 0.5f);
			break;
		}
	}

	public void RefreshTrainingSessionsNumber(int curveSessions, int straigthsSessions, int overtakeSessions, MTrainingSession.SessionType lastGameType, bool canContinue = true)
	{
		if (Client.debug) Debug.Log("REFRESH " + curveSessions + " " + straigthsSessions + " " + overtakeSessions);

		// If the results panel has no FinderBaseClass the whole refresh is skipped.
		FinderBaseClass result = resultsPanel.GetComponent<FinderBaseClass>();
		if(result != null) {
			// The key uses the lowercase enum name, so curveAbility gives
			// "trainings.label.curveability".
			result.getLabel("TopBar/LeftAnchor/LabelResult").text = Translate.l("trainings.label."+lastGameType.ToString().ToLower());

			// Zero tries left shows "ok!" with a green badge and a disabled button; for example, 3
			// shows "3" with a red badge.
			result.getLabel("ReplayBar/CurvesBtnMinigame/TriesLeft").text = (curveSessions == 0) ? "ok!" : ("" + curveSessions);
			result.getSprite("ReplayBar/CurvesBtnMinigame/RedBadge").color = (curveSessions == 0) ? green : red;
			result.getLabel("ReplayBar/DragBtnMinigame/TriesLeft").text = (straigthsSessions == 0) ? "ok!" : ("" + straigthsSessions);
			result.getSprite("ReplayBar/DragBtnMinigame/RedBadge").color = (straigthsSessions == 0) ? green : red;
			result.getLabel("ReplayBar/OvertakingBtnMinigame/TriesLeft").text = (overtakeSessions == 0) ? "ok!" : ("" + overtakeSessions);
			result.getSprite("ReplayBar/OvertakingBtnMinigame/RedBadge").color = (overtakeSessions == 0) ? green : red;

			// A button is enabled only when continuing is allowed and its type still has tries
			// left.
			result.getGO("ReplayBar/CurvesBtnMinigame").GetComponent<UIButton>().isEnabled = (canContinue && curveSessions != 0);
			result.getGO("ReplayBar/DragBtnMinigame").GetComponent<UIButton>().isEnabled = (canContinue && straigthsSessions != 0);
			result.getGO("ReplayBar/OvertakingBtnMinigame").GetComponent<UIButton>().isEnabled = (canContinue && overtakeSessions != 0);
		}
	}

	public void RefreshLastMiniGameResult(bool passed) {
		FinderBaseClass result = resultsPanel.GetComponent<FinderBaseClass>();
		if(result != null) {
			result.getLabel("TopBar/LeftAnchor/TitleResult").color = (passed) ? green : red;
			// The key is "trainings.label.sessioncompleted" when passed and
			// "trainings.label.sessionnotcompleted" otherwise.
			result.getLabel("TopBar/LeftAnchor/TitleResult").text = Translate.l("trainings.label.session"+((passed)?"":"not")+"completed");
		}
	}

	public void TogglePanel(UIPanel panel, bool active, float duration = 0.5f) {
		panel.gameObject.SetActive(active);
		// Alpha is reset on both show and hide, so a shown panel always fades up from 0 to 1 over
		// the duration.
		panel.alpha = 0;
		if(active) {
			TweenAlpha.Begin(panel.gameObject, duration, 1);
		}
	}
}
