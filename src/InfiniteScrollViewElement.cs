/*
 * A wheel entry that stores its slot index, finds its child sprite and label once in Awake, and
 * lets the wheel set its draw depth. Setting the depth also hides the label, and enableText shows
 * it again.
 */
using UnityEngine;

public class InfiniteScrollViewElement : FinderBaseClass
{
    public int index;

    private UISprite sprite;
    private UILabel text;

    // Use this for initialization
    void Awake()
    {
        if (sprite == null)
        {
            sprite = getSprite("Sprite");
        }
        if (text == null)
        {
            text = getLabel("Label");
        }
    }

    public void setDepth(int d)
    {
        sprite.depth = d;
        disableText();
    }

    public void enableText() 
    {
        text.gameObject.SetActive(true);
    }

    public void disableText()
    {
        text.gameObject.SetActive(false);
    }
}
