// Stand-in for Prime31's Facebook Android plug-in (no network): logging in signs in FacebookStandInUser.current; dialogs are answered from that user.
using System.Collections.Generic;
using Prime31;

public static class FacebookAndroid
{
    // Open from the frame after a login until logout; the graph client and dialogs need it.
    internal static bool sessionOpen;
    internal static FacebookSessionLoginBehavior loginBehavior;
    static int dialogCount;

    // No session is restored: a session opens only by loginWithReadPermissions.
    public static void init(bool printDebug)
    {
    }

    public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
    {
        FacebookAndroid.loginBehavior = loginBehavior;
    }

    // The stand-in user always grants the permissions; sessionOpenedEvent follows on the next frame.
    public static void loginWithReadPermissions(string[] permissions)
    {
        AnswerRunner.post(delegate
        {
            sessionOpen = true;
            FacebookManager.onSessionOpened();
        });
    }

    public static void logout()
    {
        sessionOpen = false;
    }

    // Next frame: dialogFailedEvent without a session; otherwise dialogCompletedWithUrlEvent with
    // "fbconnect://success?request=<n>&to[0]=<id>&to[1]=..." for "apprequests" (recipients: the
    // "to" parameter, comma separated, or else all the user's friends), and
    // "fbconnect://success?post_id=<user id>_<n>" for other dialogs ("feed").
    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
        AnswerRunner.post(delegate
        {
            if (!sessionOpen)
            {
                P31Error error = new P31Error();
                error.message = "The dialog needs an open Facebook session";
                FacebookManager.onDialogFailed(error);
                return;
            }

            dialogCount++;
            FacebookStandInUser user = FacebookStandInUser.current;
            string url;
            if (dialogType == "apprequests")
            {
                string to;
                ICollection<string> recipients = parameters != null && parameters.TryGetValue("to", out to) && !string.IsNullOrEmpty(to)
                    ? to.Split(',')
                    : (ICollection<string>)user.friends.Keys;
                url = "fbconnect://success?request=" + dialogCount;
                int i = 0;
                foreach (string id in recipients)
                    url += "&to%5B" + (i++) + "%5D=" + System.Uri.EscapeDataString(id);
            }
            else
            {
                url = "fbconnect://success?post_id=" + System.Uri.EscapeDataString(user.id + "_" + dialogCount);
            }
            FacebookManager.onDialogCompletedWithUrl(url);
        });
    }
}

public enum FacebookSessionLoginBehavior
{
    SSOONLY,
    ForceDialogAuth
}
