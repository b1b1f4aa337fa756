using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace common.model {
	/// <summary>
	/// The player's account as the server sends it (the data of a ServerPacket&lt;MUser&gt;), kept as
	/// one shared instance and saved on the device as JSON.
	/// JSON names are the [JsonMapper.Include] fields below. The server sends: id, hash, nick, level,
	/// score, money, credits, league, turboPoints, prizes, devicesIds, facebookId, realName, email,
	/// gender, locale, hasLiked, deltaChallenges, challengesReceived. oldLeague and
	/// lastUpdateStoreHouse are kept by the game itself and only stored locally.
	/// </summary>
	public class MUser {
		public static string PP_USER = "MUser.data";

		private static MUser instance = null;

		[JsonMapper.Include]
		private int id = -1;

		[JsonMapper.Include]
		private string hash = string.Empty;

		[JsonMapper.Include]
		private string nick = string.Empty;

		[JsonMapper.Include]
		private int level = 1;

		/// <summary>
		/// Experience points, compared with getExpMinByLv/getExpMaxByLv of the level.
		/// </summary>
		[JsonMapper.Include]
		private int score;

		/// <summary>
		/// T-dollars.
		/// </summary>
		[JsonMapper.Include]
		private int money;

		[JsonMapper.Include]
		private int credits;

		/// <summary>
		/// 0 is the top league (shown "F1"); -1 is no league yet.
		/// </summary>
		[JsonMapper.Include]
		private int league = -1;

		[JsonMapper.Include]
		private int oldLeague = -1;

		[JsonMapper.Include]
		private int turboPoints;

		[JsonMapper.Include]
		private List<MPrize> prizes = new List<MPrize>();

		[JsonMapper.Include]
		private List<string> devicesIds = new List<string>();

		[JsonMapper.Include]
		private string facebookId = string.Empty;

		[JsonMapper.Include]
		private string realName = string.Empty;

		[JsonMapper.Include]
		private string email = string.Empty;

		[JsonMapper.Include]
		private string gender = string.Empty;

		[JsonMapper.Include]
		private string locale = string.Empty;

		[JsonMapper.Include]
		private bool hasLiked;

		[JsonMapper.Include]
		private int deltaChallenges;

		[JsonMapper.Include]
		private int challengesReceived;

		[JsonMapper.Include]
		private long lastUpdateStoreHouse;

		// Session state: not sent by the server and not saved.
		private bool animateLevelUp;
		private bool animateRankUp;
		private bool animateTurboPoints;
		private bool isChallengesSync;
		private viewer.model.MRace currentSelectedRace;
		private string currentRaceId = string.Empty;
		private int currentRaceType;
		private string opponentName = string.Empty;
		private string opponentFacebookId = string.Empty;

		// In-app billing: one inventory handler for both purchases and refunds.
		private static bool billingHooked = false;
		private bool settlePurchases;
		private bool settleRefunds;

		public MUser() {
		}

		public static MUser getInstance() {
			if (instance == null) {
				instance = new MUser();
			}
			return instance;
		}

		/// <summary>
		/// Experience needed to reach a level: 100 per step, growing by 100 each level
		/// (level 1 from 0, level 2 from 100, level 3 from 300, level 4 from 600, ...).
		/// </summary>
		public static int getExpMinByLv(int level) {
			if (level <= 1) {
				return 0;
			}
			return 100 * (level - 1) * level / 2;
		}

		/// <summary>
		/// Experience at which the next level starts.
		/// </summary>
		public static int getExpMaxByLv(int level) {
			return getExpMinByLv(Math.Max(1, level) + 1);
		}

		public int Id {get{return this.id;} set{id=value;}}
		public string Hash {get{return this.hash;} set{hash=value;}}
		public string Nick {get{return this.nick;} set{nick=value;}}
		public int Level {get{return this.level;} set{level=value;}}
		public int Score {get{return this.score;} set{score=value;}}
		public int Money {get{return this.money;} set{money=value;}}
		public int Credits {get{return this.credits;} set{credits=value;}}
		public int League {get{return this.league;} set{league=value;}}
		public int OldLeague {get{return this.oldLeague;} set{oldLeague=value;}}
		public int TurboPoints {get{return this.turboPoints;} set{turboPoints=value;}}
		public List<MPrize> Prizes {get{return this.prizes;} set{prizes=value;}}
		public List<string> DevicesIds {get{return this.devicesIds;} set{devicesIds=value;}}
		public string FacebookId {get{return this.facebookId;} set{facebookId=value;}}
		public string RealName {get{return this.realName;} set{realName=value;}}
		public string Email {get{return this.email;} set{email=value;}}
		public string Gender {get{return this.gender;} set{gender=value;}}
		public string Locale {get{return this.locale;} set{locale=value;}}
		public bool HasLiked {get{return this.hasLiked;} set{hasLiked=value;}}
		public int DeltaChallenges {get{return this.deltaChallenges;} set{deltaChallenges=value;}}
		public int ChallengesReceived {get{return this.challengesReceived;} set{challengesReceived=value;}}
		public long LastUpdateStoreHouse {get{return this.lastUpdateStoreHouse;} set{lastUpdateStoreHouse=value;}}

		[JsonMapper.Ignore]
		public bool AnimateLevelUp {get{return this.animateLevelUp;} set{animateLevelUp=value;}}
		[JsonMapper.Ignore]
		public bool AnimateRankUp {get{return this.animateRankUp;} set{animateRankUp=value;}}
		[JsonMapper.Ignore]
		public bool AnimateTurboPoints {get{return this.animateTurboPoints;} set{animateTurboPoints=value;}}
		[JsonMapper.Ignore]
		public bool IsChallengesSync {get{return this.isChallengesSync;} set{isChallengesSync=value;}}
		[JsonMapper.Ignore]
		public viewer.model.MRace CurrentSelectedRace {get{return this.currentSelectedRace;} set{currentSelectedRace=value;}}
		[JsonMapper.Ignore]
		public string CurrentRaceId {get{return this.currentRaceId;} set{currentRaceId=value;}}
		/// <summary>
		/// 0 quick race, 1 duel, other values tutorial.
		/// </summary>
		[JsonMapper.Ignore]
		public int CurrentRaceType {get{return this.currentRaceType;} set{currentRaceType=value;}}
		[JsonMapper.Ignore]
		public string OpponentName {get{return this.opponentName;} set{opponentName=value;}}
		[JsonMapper.Ignore]
		public string OpponentFacebookId {get{return this.opponentFacebookId;} set{opponentFacebookId=value;}}

		/// <summary>
		/// Takes the server's copy of the user. An id of -1, and strings and lists the reply leaves
		/// out (null), keep their current value. With animate, a higher level, a better league (lower number, or a
		/// first league after none) and more turbo points raise the matching Animate flags.
		/// A league change keeps the previous one in OldLeague.
		/// </summary>
		public MUser copyFrom(MUser src, bool animate = false) {
			if (src == null) {
				return this;
			}
			if (animate) {
				if (src.level > this.level) {
					animateLevelUp = true;
				}
				if (src.league != -1 && (this.league == -1 || src.league < this.league)) {
					animateRankUp = true;
				}
				if (src.turboPoints > this.turboPoints) {
					animateTurboPoints = true;
				}
			}
			if (src.league != this.league) {
				oldLeague = this.league;
			}

			if (src.id != -1) id = src.id;
			if (!string.IsNullOrEmpty(src.hash)) hash = src.hash;
			if (src.nick != null) nick = src.nick;
			level = src.level;
			score = src.score;
			money = src.money;
			credits = src.credits;
			league = src.league;
			turboPoints = src.turboPoints;
			if (src.prizes != null) prizes = new List<MPrize>(src.prizes);
			if (src.devicesIds != null) devicesIds = new List<string>(src.devicesIds);
			if (src.facebookId != null) facebookId = src.facebookId;
			if (src.realName != null) realName = src.realName;
			if (src.email != null) email = src.email;
			if (src.gender != null) gender = src.gender;
			if (src.locale != null) locale = src.locale;
			hasLiked = src.hasLiked;
			deltaChallenges = src.deltaChallenges;
			challengesReceived = src.challengesReceived;
			return this;
		}

		/// <summary>
		/// A separate copy: its lists are new lists.
		/// </summary>
		public MUser Clone() {
			MUser u = (MUser)this.MemberwiseClone();
			u.prizes = (prizes == null) ? null : new List<MPrize>(prizes);
			u.devicesIds = (devicesIds == null) ? null : new List<string>(devicesIds);
			return u;
		}

		/// <summary>
		/// Writes the user as JSON under PP_USER, and the account keys "userId"/"userHash" that
		/// Init falls back to.
		/// </summary>
		public bool saveData() {
			try {
				PlayerPrefs.SetString(PP_USER, JsonMapper.ToJson(this));
				PlayerPrefs.SetInt("userId", id);
				PlayerPrefs.SetString("userHash", hash == null ? string.Empty : hash);
				PlayerPrefs.Save();
			} catch (Exception e) {
				Debug.LogError("MUser.saveData: " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads back what saveData wrote; false (and nothing changed) when there is none.
		/// </summary>
		public bool loadData() {
			string json = PlayerPrefs.GetString(PP_USER, string.Empty);
			if (string.IsNullOrEmpty(json)) {
				return false;
			}
			try {
				MUser saved = JsonMapper.ToObject<MUser>(json);
				copyFrom(saved);
				oldLeague = saved.oldLeague;
				lastUpdateStoreHouse = saved.lastUpdateStoreHouse;
			} catch (Exception e) {
				Debug.LogError("MUser.loadData: " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Logged in with Facebook.
		/// </summary>
		public bool isLoggedIn() {
			return !string.IsNullOrEmpty(facebookId);
		}

		/// <summary>
		/// Forgets the Facebook data and saves.
		/// </summary>
		public void logout() {
			facebookId = string.Empty;
			realName = string.Empty;
			email = string.Empty;
			gender = string.Empty;
			locale = string.Empty;
			hasLiked = false;
			saveData();
		}

		/// <summary>
		/// Settles paid purchases still in the billing inventory: they are consumed, and the
		/// balances come back from the server (which credits the purchase) by a new login.
		/// </summary>
		public void processPurchases() {
			settlePurchases = true;
			queryBilling();
		}

		/// <summary>
		/// Refunded purchases still in the billing inventory are consumed, and the balances come
		/// back from the server (which takes the refund off) by a new login.
		/// </summary>
		public void processRefunds() {
			settleRefunds = true;
			queryBilling();
		}

		private void queryBilling() {
			if (!billingHooked) {
				billingHooked = true;
				GoogleIABManager.queryInventorySucceededEvent += onInventory;
			}
			GoogleIAB.queryInventory(new string[0]);
		}

		private static void onInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
			MUser u = getInstance();
			bool changed = false;
			if (purchases != null) {
				foreach (GooglePurchase p in purchases) {
					if ((u.settlePurchases && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
					    || (u.settleRefunds && p.purchaseState == GooglePurchase.GooglePurchaseState.Refunded)) {
						GoogleIAB.consumeProduct(p.productId);
						changed = true;
					}
				}
			}
			u.settlePurchases = false;
			u.settleRefunds = false;
			// Without an account yet, Init's own login/creation brings the balances.
			if (changed && u.id != -1) {
				Server.getInstance().login(new Callback(delegate() {
					getInstance().saveData();
				}), false);
			}
		}
	}
}
