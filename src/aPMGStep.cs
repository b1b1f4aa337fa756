/*
 * Holds the shared settings of a perpetual mini-game step: where and how long it moves or scales,
 * its color and text, and whether its button is active. StartGame enables the button; subclasses
 * report the scores.
 */
using UnityEngine;
public abstract class aPMGStep : MonoBehaviour
{
    public Vector3 position = default(Vector3);
    public float time       = 1.0f; // time for the scale/move to complete
    public float delay      = 0;
    public float zIndex     = 0;    // NGUI zindex (for texture) to force specif ui depth
    private bool isLastStep = false;

    public Color color;
    public string text;
    /// <summary>
    /// Stored only as a Color; the hex string is converted through Utils on each set and get.
    /// </summary>
    public string colorHex
    {
        set
        {
            this.color = Utils.HexToColor(value);
        }
        get
        {
            return Utils.ColorToHex(this.color);
        }
    }
    public bool IsLastStep
    {
        set
        {
            this.isLastStep = value;
        }
        get
        {
            return this.isLastStep;
        }
    }
    public UITexture ResultTexture;

    public PerpetualMiniGameCheckPoint CheckPoint;
    protected bool buttonActive = false;

    public bool ButtonActive
    {
        set
        {
            this.buttonActive = value;
        }
        get
        {
            return this.buttonActive;
        }
    }

    public delegate void OnStart();
    public delegate void OnFinish();

    public virtual void StartGame()
    {
        this.buttonActive = true;
    }

    public abstract float getMaxScore();
    public abstract float getScore();

    /// <summary>
    /// Copies only the layout fields; the last-step flag, button state, texture and checkpoint
    /// references keep their current values.
    /// </summary>
    public virtual void copyFrom(aPMGStep from)
    {
       this.delay         = from.delay;
       this.time          = from.time;
       this.position      = from.position;
       this.color         = from.color;
       this.text          = from.text;
       this.zIndex        = from.zIndex;
    }
}
