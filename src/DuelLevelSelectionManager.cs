using UnityEngine;
using System;
using System.Collections.Generic;
using viewer.model;
using common.model;

/// <summary>
/// The duel_levelSelection scene: the track map of the base class, a list of opponents seen through
/// its own camera, and the 1-vs-1 race against the one picked (MUser.CurrentRaceType 1), which goes
/// straight to the regulations. The tabs (DuelTabButton) fill the list with the Facebook friends
/// who also play (FacebookExtended), or with one "random opponent" row. No server call lists
/// opponents: a friend is known by Facebook id and name only, and the server makes the random
/// opponent with the race (sendConfSubscribeUser with type 1 and the opponent's name).
/// </summary>
public class DuelLevelSelectionManager : LevelSelectionManager
{
    public Camera friendsContainerCamera;
    /// <summary>
    /// The grid the opponent rows go into, seen through friendsContainerCamera.
    /// </summary>
    public UIGrid friendsList;
    /// <summary>
    /// One opponent row: on its root a FinderBaseClass (label "UserName", texture "UserTexture") and a
    /// DuelButtonScript.
    /// </summary>
    public GameObject userlinePrefab;

    /// <summary>
    /// The listed opponents; a row's DuelButtonScript.userId is its index here (-1: random).
    /// </summary>
    protected List<MRaceUser> opponents = new List<MRaceUser>();
    protected bool randomTab = false;
    /// <summary>
    /// Counts the refreshes, so that a friends list answered after a later refresh is dropped.
    /// </summary>
    protected int refreshCount = 0;

    void OnEnable()
    {
        refreshDuelTab(randomTab);
    }

    public void refreshDuelTab(bool random)
    {
        randomTab = random;
        int request = ++refreshCount;
        Utils.DestroyAllChild(friendsList.transform);
        opponents.Clear();
        if (random)
        {
            addRow(-1, Translate.l("duel.randomOpponent"), string.Empty);
            friendsList.Reposition();
            return;
        }
        FacebookExtended.instance.GetFBFriendsIdAppUsers(MUser.getInstance().FacebookId, 0, delegate(string[] fbids, string[] names)
        {
            // The answer may come after the scene or the tab has changed.
            if (this == null || request != refreshCount)
            {
                return;
            }
            for (int i = 0; i < fbids.Length; i++)
            {
                opponents.Add(new MRaceUser(i, names[i], string.Empty, 0, null, fbids[i]));
                addRow(i, names[i], fbids[i]);
            }
            friendsList.Reposition();
        }, delegate(string error)
        {
            // Without a Facebook session the list stays empty; the user modal (OpenUserModalButton)
            // signs in, and OnFinishLoginModalHandler asks again.
            if (Client.debug)
            {
                Debug.Log("DuelLevelSelectionManager: no friends list: " + error);
            }
        });
        friendsList.Reposition();
    }

    protected void addRow(int index, string userName, string fbId)
    {
        GameObject row = NGUITools.AddChild(friendsList.gameObject, userlinePrefab);
        row.name = "ROW" + index;
        FinderBaseClass finder = row.GetComponent<FinderBaseClass>();
        finder.getLabel("UserName").text = userName;
        DuelButtonScript button = row.GetComponent<DuelButtonScript>();
        button.userId = index;
        button.trackId = -1;
        if (fbId != string.Empty)
        {
            UITexture picture = finder.getTexture("UserTexture");
            FacebookExtended.instance.fetchProfileImageForUserId(fbId, delegate(Texture2D t)
            {
                // The row may be gone by the time the picture arrives.
                try
                {
                    picture.mainTexture = t;
                }
                catch (Exception)
                {
                }
            }, "?width=50&height=50");
        }
    }

    /// <summary>
    /// Subscribed to ModalManager.OnUnregisterModal by OpenUserModalButton: when the user modal
    /// closes (the user may have signed in to Facebook), the list is shown and filled again.
    /// </summary>
    public void OnFinishLoginModalHandler(string modalId)
    {
        if (modalId != "userModal")
        {
            return;
        }
        ModalManager.getInstance().OnUnregisterModal -= OnFinishLoginModalHandler;
        friendsContainerCamera.gameObject.SetActive(true);
        refreshDuelTab(randomTab);
    }

    /// <summary>
    /// Starts a duel against the listed opponent userId (-1 or unknown: a random one) on trackId
    /// (-1: the track selected on the map, or any race track when none is). The race is the
    /// game's own (id "duel-" + user id + time); the server makes it when the regulations are
    /// confirmed.
    /// </summary>
    public static void StartDuelWithUser(int userId, int trackId)
    {
        DuelLevelSelectionManager manager = LevelSelectionManager.getInstance() as DuelLevelSelectionManager;
        MRaceUser opponent = null;
        if (manager != null && userId >= 0 && userId < manager.opponents.Count)
        {
            opponent = manager.opponents[userId];
        }
        if (trackId == -1 && manager != null)
        {
            trackId = manager.currentSelectedTrack;
        }
        if (trackId == -1)
        {
            // Tracks 1-7 are the catalogue's race tracks.
            trackId = UnityEngine.Random.Range(1, 8);
        }

        MUser user = MUser.getInstance();
        MTrack track = Tracks.getTrackById(trackId);
        MRace race = new MRace();
        race.setId("duel-" + user.Id + "-" + (long)Utils.TimestampNow());
        race.TypeInt = (int)MRace.RaceType.duel;
        race.setTrack(track);
        race.setTotalLaps(track.getLaps());

        user.CurrentSelectedRace = race;
        user.CurrentRaceId = race.getId();
        user.CurrentRaceType = RaceType.TYPE_AGONISTIC;
        user.OpponentName = opponent == null ? string.Empty : opponent.UserName;
        user.OpponentFacebookId = opponent == null ? string.Empty : opponent.FacebookId;

        // The base class opened the race room's socket; a duel does not use it.
        socket.getInstance().closingSocket();
        MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.regulations);
    }
}
