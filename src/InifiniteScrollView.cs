/*
 * Lays the child elements out evenly on a vertical circle in the local y-z plane and turns them as
 * one wheel. Start collects the elements and works out the angle per slot. OnDrag adds to an
 * inertia angle. While the wheel is released, FixedUpdate applies that inertia, lets it decay, and
 * then eases currentAngle toward the nearest slot. Every change calls reposition, which places
 * each element, sets its depth by how near the front it is, and takes the front element as the
 * current one, which raises onScroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class InifiniteScrollView : MonoBehaviour
{
    public int currentIndex = 1;
    public float maxInertiaAngle = 10;

    public float radius = 125;

    public List<InfiniteScrollViewElement> elements;

    bool pressed;
    bool direction;
    float inertiaAngle;
    float angleStep;
    float mod;
    float prevMod;
    float targetAngleDiff;
    public float currentAngle;
    public float prevCurrentAngle;

    private InfiniteScrollViewElement currentEle;

    bool firstValue = true;
    /// <summary>
    /// Acts only when the element actually changes. The first assignment, made by Start's
    /// reposition, plays no sound; each later change plays the wheel effect and reports the new
    /// element's index.
    /// </summary>
    private InfiniteScrollViewElement CurrentEle
    {
        get
        {
            return currentEle;
        }

        set
        {
            if (currentEle != value)
            {
                currentEle = value;
                if (!firstValue)
                {
                    SoundManager.playFX(soundFX.behaviourWheelEffect);
                }
                firstValue = false;
                if (onScroll != null)
                {
                    onScroll(value.index);
                }
            }
        }
    }

    /// <summary>
    /// Starts with an empty delegate, so invoking the event does not fail when nothing has
    /// subscribed.
    /// </summary>
    public event System.Action<int> onScroll = delegate { };

    // Use this for initialization
    void Start()
    {
        elements = new List<InfiniteScrollViewElement>(this.gameObject.GetComponentsInChildren<InfiniteScrollViewElement>());
        // Each element's slot angle is index * angleStep; with 8 elements that is 45 degrees.
        angleStep = 360f / elements.Count;
        // The angle is negative so that the element at currentIndex turns to the front. Example:
        // index 1 with 45-degree steps gives -45; in reposition that element's angle is -45 + 90 +
        // 45 = 90, which puts it at z = -radius.
        currentAngle = -currentIndex * angleStep;
        reposition();
    }

    void FixedUpdate()
    {
        if (inertiaAngle != 0)
        {
            // The cap is applied only after release, so while dragging the inertia can build past
            // maxInertiaAngle.
            if (!pressed)
            {
                fixInertialAngle();
            }

            currentAngle += inertiaAngle;
            amortizeInertialAngle();
            reposition();
        }
        else
        {
            if (!pressed)
            {
                // The snap target is recomputed only when currentAngle or mod differ from the
                // values stored on the previous pass.
                if (prevMod != mod || prevCurrentAngle != currentAngle)
                {
                    prevMod = mod;
                    prevCurrentAngle = currentAngle;
                    // The double modulo keeps mod in [0, angleStep) even for negative angles.
                    // Example with a step of 45: -50 % 45 = -5, then -5 + 45 = 40, and 40 % 45 =
                    // 40.
                    mod = ((currentAngle % angleStep) + angleStep) % angleStep;
                    if (mod != 0)
                    {
                        // Snaps to the nearer slot. With a step of 45, a mod of 40 moves the wheel
                        // +5, while a mod of 10 moves it -10.
                        if (mod > angleStep / 2)
                        {
                            targetAngleDiff = angleStep - mod;
                        }
                        else
                        {
                            targetAngleDiff = -mod;
                        }
                    }
                }
                if (targetAngleDiff != 0)
                {
                    // Each pass moves 15% of the gap that is left, and the gap is worked out again
                    // from the new angle, so the motion eases out; a 10-degree gap first moves
                    // 1.5. Below 0.1 degrees the gap is dropped and the wheel stops moving.
                    if (Mathf.Abs(targetAngleDiff) < 0.1f)
                    {
                        targetAngleDiff = 0;
                    }
                    else
                    {
                        targetAngleDiff *= 0.15f;
                    }
                    
                    currentAngle += targetAngleDiff;
                    reposition();
                }
            }
        }
    }

    void reposition()
    {
        InfiniteScrollViewElement tmpEle = null;
        Vector3 pos = new Vector3();
        float angle = 0;
        foreach (InfiniteScrollViewElement e in elements)
        {
            // An element's angle is the wheel rotation plus 90 plus its slot angle. At 90 degrees
            // cos is 0 and sin is 1, which gives y = 0 and z = -radius, the front position.
            angle = currentAngle + 90 + e.index * angleStep;
            pos.x = 0;
            pos.y = radius * Mathf.Cos(angle * Mathf.Deg2Rad);
            pos.z = -radius * Mathf.Sin(angle * Mathf.Deg2Rad);
            // An element counts as front only when its rounded z equals the rounded -radius.
            // Between slots no element may match, and then CurrentEle keeps its earlier value.
            if (Mathf.RoundToInt(-radius) == Mathf.RoundToInt(pos.z))
            {
                tmpEle = e;
            }
            e.gameObject.transform.localPosition = pos;
            // Depth rises as an element comes forward: z = -radius gives Count, and z = +radius
            // gives -Count. Because setDepth hides every label, only the front element gets its
            // text back below.
            e.setDepth(Mathf.FloorToInt(-pos.z / radius * elements.Count));
        }
        if (tmpEle != null)
        {
            CurrentEle = tmpEle;
            CurrentEle.enableText();
        }
    }

    void OnPress(bool isDown)
    {
        pressed = isDown;
    }

    void OnDrag(Vector2 delta)
    {
        detectChangeDirection(delta);
        // The vertical drag, scaled by 0.1 and divided by radius, is used as the sine of the angle
        // swept. Example: delta.y = -250 with radius 125 gives asin(0.2), about 11.5 degrees.
        inertiaAngle += Mathf.Rad2Deg * Mathf.Asin(-delta.y * 0.10f / radius);
    }

    void fixInertialAngle()
    {
        // Keeps the sign of the inertia and limits its size to maxInertiaAngle.
        bool signal = inertiaAngle >= 0;
        if (Mathf.Abs(inertiaAngle) >= maxInertiaAngle)
        {
            inertiaAngle = maxInertiaAngle * (signal ? 1 : -1);
        }
    }

    void amortizeInertialAngle()
    {
        // Dividing by 1.1 on each fixed step makes the inertia shrink geometrically; 10 degrees
        // falls below 0.1 after 49 steps.
        inertiaAngle /= 1.1f;
        if (Mathf.Abs(inertiaAngle) < 0.1f)
        {
            inertiaAngle = 0;
        }
    }

    void detectChangeDirection(Vector2 delta)
    {
        // When the vertical drag reverses, the built-up inertia is thrown away, so the new
        // direction starts from zero.
        if (direction != (-delta.y >= 0))
        {
            direction = -delta.y >= 0;
            inertiaAngle = 0;
        }
    }
}
