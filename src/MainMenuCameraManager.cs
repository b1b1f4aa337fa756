/*
 * Handles the main menu camera. Awake registers the instance and sets the background panel's alpha
 * to 1. Start marks the main menu as the current scene and moves the camera to the start target
 * from a transform picked by the previous scene: garage, training room, talent scout room, the
 * gate for either race scene, or the start position otherwise. It then calls fadeBackground.
 */
using UnityEngine;

public class MainMenuCameraManager : MenuCameraManager
{
    public Transform GarageTargetTransform;
    public Transform GateTargetTransform;
    public Transform TrainingTargetTransform;
    public Transform TalentTargetTransform;

    void Awake()
    {
        instance = this;
        bgSprite.gameObject.GetComponent<UIPanel>().alpha = 1;
    }

    // Use this for initialization
    void Start()
    {
        MenuScenesManager manager = MenuScenesManager.getInstance();
        manager.setCurrentScene(MenuScenesManager.Scene.mainmenu);
        if (manager.getPreviousScene() == MenuScenesManager.Scene.none)
        {
            // Only on the first arrival, with no previous scene, does the move end by calling
            // onCompleteFadingAnimation on this object.
            moveCamera(StartTransform, StartTargetTransform, 3, this.gameObject, "onCompleteFadingAnimation");
        }
        else if (manager.getPreviousScene() == MenuScenesManager.Scene.garage)
        {
            moveCamera(GarageTargetTransform, StartTargetTransform, 3);
        }
        else if (manager.getPreviousScene() == MenuScenesManager.Scene.trainingRoom)
        {
            moveCamera(TrainingTargetTransform, StartTargetTransform, 3);
        }
        else if (manager.getPreviousScene() == MenuScenesManager.Scene.talentScoutRoom)
        {
            moveCamera(TalentTargetTransform, StartTargetTransform, 3);
        }
        else if (manager.getPreviousScene() == MenuScenesManager.Scene.quick_race
            || manager.getPreviousScene() == MenuScenesManager.Scene.duel_levelSelection)
        {
            moveCamera(GateTargetTransform, StartTargetTransform, 3);
        }
        else
        {
            moveCamera(StartTransform, StartTargetTransform, 3);
        }
        fadeBackground(0, 2.5f, false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void onCompleteFadingAnimation()
    {
        // Shows unread notifications, but only when there is at least one.
        if (NotificationPlugin.numOfMessageUnread > 0)
        {
            NotificationPlugin.showMessageUnread();
        }
    }
}
