// Settings, Facebook friends and the tutorials' parts: the settings and invite-friends modals, and
// the pieces of the HQ tutorial and of the race tutorial's demo animations (no script loads these
// last two; see the builders).
using UnityEngine;

public static partial class Scenes
{
	static void RegisterSocial()
	{
		EngineLoop.RegisterPrefab("Modals/SettingsModal", SocialParts.BuildSettingsModal);
		EngineLoop.RegisterPrefab("Modals/InviteFriendsModal", SocialParts.BuildInviteFriendsModal);
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class SocialParts
	{
		static GameObject Modal(string name)
		{
			GameObject go = new GameObject(name);
			Window(go);
			return go;
		}

		/// <summary>A check box that sends its changes to the modal (NGUI's notify target).</summary>
		static GameObject CheckBox(GameObject modal, string name, string function)
		{
			GameObject go = Child(modal, name);
			go.AddComponent<BoxCollider>();
			UIToggle t = go.AddComponent<UIToggle>();
			t.eventReceiver = modal;
			t.functionName = function;
			return go;
		}

		/// <summary>The settings: music and effects check boxes, the quality list and its apply button.</summary>
		public static GameObject BuildSettingsModal()
		{
			GameObject go = Modal("SettingsModal");
			SettingsModal s = go.AddComponent<SettingsModal>();
			s.MusicCheckbox = CheckBox(go, "MusicCheckbox", "OnActivateMusic");
			s.SFXCheckbox = CheckBox(go, "SFXCheckbox", "OnActivateSFX");
			s.QualityPopup = Add<UIPopupList>(go, "QualityPopup");
			s.QualityPopup.eventReceiver = go;
			s.QualityPopup.functionName = "OnChangeQuality";
			GameObject apply = Child(go, "Button");
			Sends(apply, go, "SetQuality");
			apply.AddComponent<CustomButton>().bgSprite = Add<UISprite>(apply, "Background");
			return go;
		}

		/// <summary>Friends who play (a row each: name and picture) and the invite button.</summary>
		public static GameObject BuildInviteFriendsModal()
		{
			GameObject go = Modal("InviteFriendsModal");
			InviteFriendsModal m = go.AddComponent<InviteFriendsModal>();
			m.panel = Add<UIScrollView>(go, "Scroll View");
			m.challengeList = Add<UIGrid>(go, "Scroll View/Grid");
			GameObject rows = Child(go, "RowTemplate");
			rows.SetActive(false);
			m.userlinePrefab = Child(rows, "Row");
			m.userlinePrefab.AddComponent<FinderBaseClass>();
			Add<UILabel>(m.userlinePrefab, "UserName");
			Add<UITexture>(m.userlinePrefab, "UserTexture");
			GameObject invite = Child(go, "InviteButton");
			invite.AddComponent<BoxCollider>();
			invite.AddComponent<FacebookInviteButton>();
			return go;
		}

		/// <summary>
		/// The HQ tutorial on the main menu's UI root (MainTutorialManager finds the HUD by paths from
		/// there): the presenter, the balloon that takes the taps (TutorialGuy, disabled: its Start
		/// would run the race steps), the dimming HUD, the ranking shown on its backdrop, and the
		/// buildings it shows and locks. No scene of the game holds it; a caller adds it.
		/// </summary>
		public static MainTutorialManager BuildMainTutorial()
		{
			GameObject root = GameObject.Find("UI Root");
			GameObject anchor = Child(root, "Camera/Anchor");
			GameObject parts = Child(anchor, "MainTutorial");
			MainTutorialManager m = root.AddComponent<MainTutorialManager>();
			Presenter(m, parts);
			TutorialGuy guy = m.balloon.AddComponent<TutorialGuy>();
			guy.enabled = false;
			guy.camera = Camera.main;
			guy.menuCamera = Child(root, "Camera").GetComponent<Camera>();
			m.exitBalloon = Child(parts, "ExitBalloon");
			m.exitBalloon.SetActive(false);
			m.hud = Add<UISprite>(parts, "Hud").gameObject;
			m.hud.AddComponent<BoxCollider>();
			m.hud.SetActive(false);
			m.skipButton = Add<UISprite>(parts, "SkipButton").gameObject;
			ExitButtons(root, m.skipButton, m.exitBalloon);
			m.spriteModalBack = Add<UISprite>(parts, "ModalBack").gameObject;
			m.spriteModalBack.SetActive(false);
			m.ranking = Child(parts, "Ranking");
			m.ranking.SetActive(false);
			m.mainCamera = Camera.main;
			m.garage = GameObject.Find("Buildings/Garage");
			m.driversTraining = GameObject.Find("Buildings/DriverTrainings");
			m.talentScount = GameObject.Find("Buildings/TalentScout");
			m.gate = GameObject.Find("Buildings/Gate");
			m.gateTooltip = Child(anchor, "NotificationsPanel/Tooltip Gate");
			return m;
		}

		/// <summary>The duel win's share button, on the notification modal's duel window.</summary>
		public static GameObject AddShareButton(GameObject notificationModal)
		{
			GameObject share = Child(notificationModal, "WindowDuel/ShareButton");
			share.AddComponent<BoxCollider>();
			share.AddComponent<FacebookShareButton>();
			return share;
		}

		/// <summary>
		/// The race tutorial's three demos under parent (hidden until the tutorial shows one): the
		/// tapped button (FakeButton), the curve traced by the hand (FakeCurve, drawn with its line)
		/// and the behaviour wheel (FakeBehaviour). The race tutorial's presenter holds them.
		/// </summary>
		public static GameObject[] BuildTutorialDemos(GameObject parent)
		{
			GameObject button = Child(parent, "FirstButton");
			FakeButton fb = button.AddComponent<FakeButton>();
			fb.circle = Add<UISprite>(button, "Circle").gameObject;
			fb.result = Add<UITexture>(button, "Result").gameObject;
			fb.hand_glow = Add<UISprite>(button, "HandGlow").gameObject;

			GameObject curve = Child(parent, "FirstCurve");
			curve.AddComponent<LineRenderer>();
			FakeCurve fc = curve.AddComponent<FakeCurve>();
			fc.circle = Add<UISprite>(curve, "Circle").gameObject;
			fc.result = Add<UITexture>(curve, "Result").gameObject;
			fc.ResultTexture = Add<UITexture>(curve, "ResultTexture");
			fc.hand_glow = Add<UISprite>(curve, "HandGlow").gameObject;
			fc.manina = Child(curve, "Hand");
			fc.curveCursor = Add<UISprite>(curve, "Cursor/CurveCursor");
			fc.curveAccuracyCursor = Add<UISprite>(curve, "Cursor/AccuracyCursor");
			fc.curveEndMarker = Add<UISprite>(curve, "Cursor/EndMarker");
			fc.color = Color.yellow;

			GameObject behaviour = Child(parent, "FirstBehaviour");
			FakeBehaviour fbe = behaviour.AddComponent<FakeBehaviour>();
			fbe.hand_glow = Add<UISprite>(behaviour, "HandGlow").gameObject;
			fbe.behaviourContainer = Child(behaviour, "BehaviourContainer");
			fbe.manina = Child(behaviour, "Hand");

			GameObject[] demos = { button, curve, behaviour };
			foreach (GameObject d in demos) d.SetActive(false);
			return demos;
		}
	}
}
