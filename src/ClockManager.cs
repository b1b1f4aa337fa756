/// <summary>
/// 	Clock manager. It manages different events related to the time, clock, etc...
/// </summary>
using UnityEngine;
 
using System;
using System.Collections;
using System.Collections.Generic;
using common;
using common.model;

public class ClockManager : MonoBehaviour
{
    /// <summary>
    /// Compared in OnApplicationPause with the gap between the pause and resume timestamps; only a
    /// gap larger than this starts a resync.
    /// </summary>
    public const long refreshSeconds = 60 * 60; //60 Min

    /// <summary>
    /// Minimum gap in Time.time between two ticks of the second clock in FixedUpdate.
    /// </summary>
    public const float aSecond = 1; //1 Second

    /*********************************************************************************
	 * Game timestamp
	 *********************************************************************************/
    private bool synchronizing = false;
    /// <summary>
    /// Holds the time of the last pause, or of Awake before any pause, so a resume can measure how
    /// long the app was away.
    /// </summary>
    private long pauseTimestamp = -1;

    /*********************************************************************************
	 * Different clocks allowing different events to occur
	 *********************************************************************************/
    public float lastSecondCheck = 0;

    /// <summary>
    /// Parallel to secondClock: entry i is the time handler i was registered, and the two lists
    /// must stay the same length and order.
    /// </summary>
    private List<long> secondTimestamp = new List<long>();
    private List<EventHandler<ClockCallbackArgs>> secondClock = new List<EventHandler<ClockCallbackArgs>>();
    /// <summary>
    /// Public subscribe and unsubscribe calls only fill these queues, so secondClock is never
    /// changed while FixedUpdate loops over it; the queues are applied at the start of the next
    /// FixedUpdate.
    /// </summary>
    private List<EventHandler<ClockCallbackArgs>> secondAddQueue = new List<EventHandler<ClockCallbackArgs>>();
    private List<EventHandler<ClockCallbackArgs>> secondDelQueue = new List<EventHandler<ClockCallbackArgs>>();

    /*********************************************************************************
	 * SECOND CLOCK
	 *********************************************************************************/
    private event EventHandler<ClockCallbackArgs> SecondClock
    {
        // Appends the timestamp and the handler together, keeping both lists aligned.
        add
        {
            secondTimestamp.Add(Utils.getTimestamp());
            this.secondClock.Add(value);
        }
        remove
        {
            // Both IndexOf and Remove act on the first matching handler, so the timestamp removed
            // belongs to the same entry; an unknown handler is ignored.
            int index = secondClock.IndexOf(value);
            if (index < 0)
                return;
            secondTimestamp.RemoveAt(index);
            this.secondClock.Remove(value);
        }
    }

    public event EventHandler<ClockCallbackArgs> SecondListener
    {
        add { this.secondAddQueue.Add(value); }
        remove
        {
            // A handler still waiting in the add queue is simply dropped from it; otherwise its
            // removal is deferred to the next FixedUpdate.
            if (!this.secondAddQueue.Remove(value))
                this.secondDelQueue.Add(value);
        }
    }

    private static ClockManager instance = null;

    /// <summary>
    /// Returns null until some ClockManager has run Awake.
    /// </summary>
    public static ClockManager getInstance()
    {
        return ClockManager.instance;
    }


    void Awake()
    {
        pauseTimestamp = Utils.getTimestamp();

        // Keeps one manager across scene loads; any later copy destroys its own GameObject.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

    }

    void Start()
    {
        lastSecondCheck = Time.time;

    }

    void FixedUpdate()
    {
        float now = Time.time;

        // Removals run before additions, so a registered handler removed and then re-added in the
        // same frame ends up registered with a fresh registration timestamp.
        foreach (EventHandler<ClockCallbackArgs> di in secondDelQueue)
        {
            SecondClock -= di;
        
        }
        secondDelQueue.Clear();

        foreach (EventHandler<ClockCallbackArgs> da in secondAddQueue)
        {
            SecondClock += da;
        }
        secondAddQueue.Clear();

        /**
		 * SECOND CLOCK
		 */

        if (now - lastSecondCheck >= ClockManager.aSecond)
        {

            // The baseline moves to the actual check time, not by exactly one second, so ticks
            // fire at least one second apart.
            lastSecondCheck = now;
            long nt = Utils.getTimestamp();

            for (int i = 0; i < secondClock.Count; i++)
            {
                // Each handler gets the current timestamp and the time since its own registration,
                // e.g. registered at 1000 and ticked at 1005 gives TimeElapsed 5.
                secondClock[i](this, new ClockCallbackArgs(nt, nt - this.secondTimestamp[i]));
            }

        }
    }

    /// <summary>
    /// Clears both parallel lists together; pending add and delete queues are left, so queued
    /// handlers still arrive on the next tick.
    /// </summary>
    public void ClearSecondEvents()
    {
        this.secondTimestamp.Clear();
        this.secondClock.Clear();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            pauseTimestamp = Utils.getTimestamp();
        }
        else
        {


            // Only a resume after more than refreshSeconds since the pause triggers a resync; the
            // timestamp is reset so the next check starts from now.
            if (Utils.getTimestamp() - pauseTimestamp > refreshSeconds)
            {


                pauseTimestamp = Utils.getTimestamp();

                // Prevents a second login from starting while one is still running.
                if (!synchronizing)
                {

                    if (MenuScenesManager.getInstance().isMenuScene()
                        || MenuScenesManager.getInstance().is2DScene())
                    {

                        // An Id of -1 is skipped, so no resync happens for that user.
                        if (MUser.getInstance().Id != -1)
                        {
                            // Runs after login: in the menu scene it refreshes user, garage and
                            // driver data and closes the modal after a delay; in a 2D scene it
                            // returns to the splash scene instead.
                            Callback cb = new Callback(() =>
                            {
                                synchronizing = false;
                                if (MenuScenesManager.getInstance().isMenuScene())
                                {
                                    synchronizing = false;
                                    GUIDataManager.getInstance().refreshUserData();
                                    GUIDataManager.getInstance().refreshUserTP();
                                    GUIDataManager.getInstance().refreshGarageData();
                                    GUIDataManager.getInstance().refreshDriverData();
                                    ChallengeHistoryButton.RefreshReceivedNotifications();
                                    StartCoroutine(closeSyncModal(false));
                                } else if (MenuScenesManager.getInstance().is2DScene())
                                {
                                    synchronizing = false;
                                    StartCoroutine(closeSyncModal(true));
                                }
                            });
                            // The modal's button either closes the modal in the menu scene or goes
                            // to the splash scene from a 2D scene.
                            ModalManager.showMiniModal("genericAlert.title", "alert.gui.synchronization", "alert.gui.synchronization.button", MiniModal.MiniModalButtonType.simple, new Callback(() =>
                            {
                                if (MenuScenesManager.getInstance().isMenuScene())
                                {
                                    ModalManager.getInstance().closeLast();
                                } else if (MenuScenesManager.getInstance().is2DScene())
                                {
                                    MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.splash);
                                }
                            }), false, 0);
                            // Set before calling login so that a callback that runs right away can
                            // still reset it to false.
                            synchronizing = true;
                            Server.getInstance().login(cb, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits three seconds, then either restarts from the splash scene or closes the top modal.
    /// </summary>
    IEnumerator closeSyncModal(bool restart)
    {
        yield return new WaitForSeconds(3);
        if (restart)
        {
            MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.splash);
        } else
        {
            ModalManager.getInstance().closeLast();
        }
    }

    void OnApplicationQuit()
    {
        // A value of -1 means no quality level is pending; otherwise the stored key is reset to -1
        // and saved before the level is applied.
        int quality = PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet, -1);
        if (quality != -1)
        {
            PlayerPrefs.SetInt(CurrentUserParameters.ppQualityToSet, -1);
            PlayerPrefs.Save();
            QualitySettings.SetQualityLevel(quality);
        }
    }
}

/// <summary>
/// A specific EventArgs subclass for Clock Manager
/// </summary>
public class ClockCallbackArgs : EventArgs
{
    // -----------------------------------
    // Internal variables
    // -----------------------------------
    private long timestamp;
    private long timeElapsed;

    // -----------------------------------
    // Accessors & Getters
    // -----------------------------------
    public long Timestamp
    {
        get { return this.timestamp; }
        set { this.timestamp = value; }
    }

    public long TimeElapsed
    {
        get { return this.timeElapsed; }
        set { this.timeElapsed = value; }
    }

    // -----------------------------------
    // Methods
    // -----------------------------------
    public ClockCallbackArgs(long t, long e)
    {
        this.Timestamp = t;
        this.TimeElapsed = e;
    }

    public int SecondElapsed()
    {
        // Converts the long TimeElapsed to an int by way of a float floor.
        return Mathf.FloorToInt(this.TimeElapsed);
    }
}
