using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using LitJson;
using common.model;
using viewer.model;

/// <summary>
/// One method per request to the game server. Every request goes the same way: a WWW POST of a
/// form to serverUrl + action (serverUrl from Resources/settings.json), with the user's id and
/// hash ("userId", "userHash"), run as a coroutine on a hidden object kept across scenes. The
/// reply is a ServerPacket in JSON: cb(packet.getData(), packet, json). A network failure (or a
/// reply that is not a packet) goes to err when one is given.
/// </summary>
public class ServerRequest {

	private static ServerRequest instance = null;

	private string serverUrl = null;
	private Runner runner = null;

	/// <summary>
	/// The hidden object's behaviour that runs the requests' coroutines.
	/// </summary>
	private class Runner : MonoBehaviour {
	}

	private ServerRequest() {
	}

	public static ServerRequest getInstance() {
		if (instance == null) {
			instance = new ServerRequest();
		}
		return instance;
	}

	private string getServerUrl() {
		if (serverUrl == null) {
			TextAsset settings = Resources.Load("settings") as TextAsset;
			string url = (string)JsonMapper.ToObject(settings.text)["serverUrl"];
			serverUrl = url.EndsWith("/") ? url : url + "/";
		}
		return serverUrl;
	}

	private Runner getRunner() {
		// The object may have been destroyed (a test resets the engine): make it again.
		if (runner == null) {
			GameObject go = new GameObject("ServerRequest");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner;
	}

	/// <summary>
	/// The shared request path (Server uses it too): posts the form with the user's credentials
	/// to the action and hands the reply to cb, or the failed WWW to err.
	/// </summary>
	internal void send<T>(string action, WWWForm form, NetworkCallback<T> cb, NetworkErrorCallback err) {
		if (form == null) {
			form = new WWWForm();
		}
		form.AddField("userId", MUser.getInstance().Id);
		form.AddField("userHash", MUser.getInstance().Hash == null ? string.Empty : MUser.getInstance().Hash);
		string url = getServerUrl() + action;
		getRunner().StartCoroutine(post<T>(url, form, cb, err));
	}

	private IEnumerator post<T>(string url, WWWForm form, NetworkCallback<T> cb, NetworkErrorCallback err) {
		WWW www = new WWW(url, form);
		yield return www;

		if (www.error != null) {
			Debug.LogWarning("ServerRequest " + url + ": " + www.error);
			if (err != null) {
				err(www);
			}
			yield break;
		}

		ServerPacket<T> packet = null;
		try {
			packet = JsonMapper.ToObject<ServerPacket<T>>(www.text);
		} catch (Exception e) {
			Debug.LogWarning("ServerRequest " + url + ": unreadable reply (" + e.Message + "): " + www.text);
		}
		if (packet == null) {
			if (err != null) {
				err(www);
			}
			yield break;
		}

		if (Client.debug) {
			Debug.Log("ServerRequest " + url + ": " + www.text);
		}
		if (cb != null) {
			cb(packet.getData(), packet, www.text);
		}
	}

	private static string num(float f) {
		return f.ToString(CultureInfo.InvariantCulture);
	}

	private static WWWForm makeForm(params object[] fields) {
		WWWForm f = new WWWForm();
		for (int i = 0; i + 1 < fields.Length; i += 2) {
			object v = fields[i + 1];
			string s;
			if (v is float) {
				s = num((float)v);
			} else if (v is bool) {
				s = ((bool)v) ? "1" : "0";
			} else {
				s = v == null ? string.Empty : Convert.ToString(v, CultureInfo.InvariantCulture);
			}
			f.AddField((string)fields[i], s);
		}
		return f;
	}

	// ------------------------------------------------------------------------------- store, profile

	public void getLiveriesInStore(NetworkCallback<MCarLivery[]> cb, NetworkErrorCallback err = null) {
		send<MCarLivery[]>("getLiveriesInStore", null, cb, err);
	}

	/// <summary>
	/// Paid in credits; refused when already owned, locked by league or too dear.
	/// </summary>
	public void buyLivery(int liveryId, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("buyLivery", makeForm("liveryId", liveryId), cb, err);
	}

	/// <summary>
	/// Sends MUser.Nick (set by the caller); refused when empty or taken.
	/// </summary>
	public void changeUsername(NetworkCallback<string> cb, NetworkErrorCallback err = null) {
		send<string>("changeUsername", makeForm("nick", MUser.getInstance().Nick), cb, err);
	}

	/// <summary>
	/// Sends the user's Facebook data; the reply is the account tied to that Facebook id.
	/// </summary>
	public void sendFacebookInfo(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		MUser u = MUser.getInstance();
		send<MUser>("sendFacebookInfo", makeForm("facebookId", u.FacebookId, "realName", u.RealName, "email", u.Email,
			"gender", u.Gender, "locale", u.Locale, "hasLiked", u.HasLiked), cb, err);
	}

	public void getLeague(int leagueId, NetworkCallback<LeagueRequest> cb, NetworkErrorCallback err = null) {
		send<LeagueRequest>("getLeague", makeForm("leagueId", leagueId), cb, err);
	}

	// ------------------------------------------------------------------------------- race

	/// <summary>
	/// Confirms the possible car's regulations and driving style for the race MUser.CurrentRaceId
	/// (with the selected race's track and laps, and the equipped livery). Error 1004/1005: the
	/// race has expired.
	/// </summary>
	public void sendConfSubscribeUser(NetworkCallback<string> cb, NetworkErrorCallback err = null) {
		MUser u = MUser.getInstance();
		MRace race = u.CurrentSelectedRace;
		MTrack track = race == null ? null : race.getTrack();
		MCarLivery livery = ChiefMechanic.getInstance().getCurrentCar().CurrentLivery;
		WWWForm f = makeForm("raceId", u.CurrentRaceId, "raceType", u.CurrentRaceType, "opponent", u.OpponentName,
			"reg", ChiefMechanic.getInstance().getPossibleCar().getRegJson(),
			"liveryId", livery.id, "liveryColor", livery.selectedColorIndex, "liveryModel", livery.model, "liveryTexture", livery.texture);
		if (track != null) {
			f.AddField("trackId", track.getId());
			f.AddField("length", track.getLength().ToString(CultureInfo.InvariantCulture));
			f.AddField("bends", track.getBends());
			f.AddField("laps", race.getTotalLaps() > 0 ? race.getTotalLaps() : track.getLaps());
		}
		send<string>("sendConfSubscribeUser", f, cb, err);
	}

	/// <summary>
	/// The qualifying of the user's race and its first lap; asking starts the start countdown.
	/// </summary>
	public void getUsersRaceQualification(NetworkCallback<ReqDataQualAndFirstLap> cb, NetworkErrorCallback err = null) {
		send<ReqDataQualAndFirstLap>("getUsersRaceQualification", null, cb, err);
	}

	/// <summary>
	/// Seconds to the start of the user's race; -1 while not yet known.
	/// </summary>
	public void getRaceStartDelay(NetworkCallback<int> cb, NetworkErrorCallback err = null) {
		send<int>("getRaceStartDelay", null, cb, err);
	}

	public void getRaceUpdate(string raceId, int lap, int version, NetworkCallback<MLap[]> cb, NetworkErrorCallback err = null) {
		send<MLap[]>("getRaceUpdate", makeForm("raceId", raceId, "lap", lap, "version", version), cb, err);
	}

	public void sendDriverBehaviour(int behaviour, int lapNum, NetworkCallback<int> cb, NetworkErrorCallback err = null) {
		send<int>("sendDriverBehaviour", makeForm("behaviour", behaviour, "lap", lapNum), cb, err);
	}

	/// <summary>
	/// A race mini-game's result (its type from getMGType); no reply wanted.
	/// </summary>
	public void sendMinigameResult(IMiniGame game, NetworkErrorCallback err = null) {
		send<double>("sendMinigameResult", miniGameForm(game), null, err);
	}

	/// <summary>
	/// The lap timing game's score; the reply is the time bonus granted (seconds).
	/// </summary>
	public void sendMinigameResult(int lap, float score, float maxScore, NetworkCallback<double> cb, NetworkErrorCallback err = null) {
		send<double>("sendMinigameResult", makeForm("game", "lap", "lap", lap, "score", score, "maxScore", maxScore), cb, err);
	}

	/// <summary>
	/// A condition game's bonus: type "Condition" (car) or "DriverCondition"; the reply is the
	/// condition granted.
	/// </summary>
	public void sendMinigameResult(string type, int bonus, NetworkCallback<double> cb, NetworkErrorCallback err = null) {
		send<double>("sendMinigameResult", makeForm("game", type, "bonus", bonus), cb, err);
	}

	public void sendOtherMinigameResult(IMiniGame game, NetworkCallback<double> cb, NetworkErrorCallback err = null) {
		send<double>("sendOtherMinigameResult", miniGameForm(game), cb, err);
	}

	private static WWWForm miniGameForm(IMiniGame game) {
		return makeForm("game", game.getMGType(), "lap", game.getLap(), "score", game.getScore(), "maxScore", game.getMaxScore(), "bonus", game.getBonus());
	}

	/// <summary>
	/// The user after the race: its rewards (credits, money, experience) are in.
	/// </summary>
	public void getUserRaceStatus(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("getUserRaceStatus", null, cb, err);
	}

	public void sendStarsBonusResults(int maxPossibleScore, int userScore, int tolerance, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendStarsBonusResults", makeForm("maxPossibleScore", maxPossibleScore, "userScore", userScore, "tolerance", tolerance), cb, err);
	}

	// ------------------------------------------------------------------------------- garage

	/// <summary>
	/// Paid in T-dollars; the reply's raw data.car.deltaTimeReg is the repair time.
	/// </summary>
	public void sendRepairCar(NetworkCallback<MCarUser> cb, NetworkErrorCallback err = null) {
		send<MCarUser>("sendRepairCar", null, cb, err);
	}

	/// <summary>
	/// Upgrades the component to the possible component's skill levels, paid in T-dollars; the
	/// reply's component has those levels and data.component.deltaTime is the time.
	/// </summary>
	public void sendImproveComponent(MQRComponent.CompType type, NetworkCallback<MComponentUser> cb, NetworkErrorCallback err = null) {
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.WriteObjectStart();
		foreach (KeyValuePair<string, MSkill> skill in ChiefMechanic.getInstance().getPossibleComponentByType(type).getSkills()) {
			writer.WritePropertyName(skill.Key);
			writer.Write(skill.Value.Level);
		}
		writer.WriteObjectEnd();
		send<MComponentUser>("sendImproveComponent", makeForm("type", type.ToString(), "skills", sb.ToString()), cb, err);
	}

	public void sendSkipRepairCar(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendSkipRepairCar", null, cb, err);
	}

	public void sendSkipImproveComponent(MQRComponent.CompType type, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendSkipImproveComponent", makeForm("type", type.ToString()), cb, err);
	}

	public void sendAcceptComponent(MQRComponent.CompType type, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendAcceptComponent", makeForm("type", type.ToString()), cb, err);
	}

	public void sendAcceptRepairCar(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendAcceptRepairCar", null, cb, err);
	}

	// ------------------------------------------------------------------------------- buildings

	/// <summary>
	/// Paid in T-dollars; the reply's raw data.structure.deltaTime is the time.
	/// </summary>
	public void sendImproveBuilding(MBuilding.BuildingType type, NetworkCallback<MBuildingUser> cb, NetworkErrorCallback err = null) {
		send<MBuildingUser>("sendImproveBuilding", makeForm("type", type.ToString()), cb, err);
	}

	public void sendSkipImproveBuilding(MBuilding.BuildingType type, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendSkipImproveBuilding", makeForm("type", type.ToString()), cb, err);
	}

	public void sendAcceptBuilding(MBuilding.BuildingType type, NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendAcceptBuilding", makeForm("type", type.ToString()), cb, err);
	}

	// ------------------------------------------------------------------------------- drivers

	/// <summary>
	/// Hires the candidate, paid in T-dollars; the reply's raw data.driver.deltaTime is the
	/// search time, after which the candidate is the user's driver.
	/// </summary>
	public void sendBuyDriver(MDriver driver, NetworkCallback<MDriverUser> cb, NetworkErrorCallback err = null) {
		send<MDriverUser>("sendBuyDriver", makeForm("name", driver.Name, "surname", driver.Surname, "nation", driver.Nation,
			"sex", driver.Sex, "level", driver.Level, "age", driver.Age, "school", (int)driver.School,
			"startSchool", (int)driver.StartSchool), cb, err);
	}

	public void sendSkipBuyDriver(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendSkipBuyDriver", null, cb, err);
	}

	public void sendSkipConditionDriver(NetworkCallback<MUser> cb, NetworkErrorCallback err = null) {
		send<MUser>("sendSkipConditionDriver", null, cb, err);
	}

	public void sendStartDriverTraining(MTrainingSession.SessionType type, NetworkCallback<MDriver> cb, NetworkErrorCallback err = null) {
		send<MDriver>("sendStartDriverTraining", makeForm("type", type.ToString()), cb, err);
	}

	public void sendEndDriverTraining(MTrainingSession.SessionType type, NetworkCallback<MDriverUser> cb, NetworkErrorCallback err = null) {
		send<MDriverUser>("sendEndDriverTraining", makeForm("type", type.ToString()), cb, err);
	}
}
