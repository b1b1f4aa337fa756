// Stand-in for NGUI's UILabel (widget kit not rebuilt): the text and effect style it would draw, kept as values.
public class UILabel : UIWidget
{
    public enum Effect { None }

    public Effect effectStyle = Effect.None;

    string mText = "";

    // null is kept as "", as NGUI does.
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
