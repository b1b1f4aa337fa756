// Stand-in for NGUI's legacy Localization (widget kit not rebuilt): only the current language's name, a value the host or a test may set.
public class Localization
{
    static Localization mInstance;

    public static Localization instance
    {
        get
        {
            if (mInstance == null) mInstance = new Localization();
            return mInstance;
        }
    }

    public string currentLanguage = "English";
}
