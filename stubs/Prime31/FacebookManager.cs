// Stand-in for Prime31's FacebookManager: the plug-in's events (the stand-in raises them on the frame after the call).
using System;
using Prime31;

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;
    public static event Action<P31Error> dialogFailedEvent;

    internal static void onSessionOpened()
    {
        if (sessionOpenedEvent != null) sessionOpenedEvent();
    }

    internal static void onDialogCompletedWithUrl(string url)
    {
        if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url);
    }

    internal static void onDialogFailed(P31Error error)
    {
        if (dialogFailedEvent != null) dialogFailedEvent(error);
    }
}
