// Stand-in for Prime31's Facebook graph client (no network): answers "me" and "me/friends" from FacebookStandInUser.current while a session is open.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class Facebook
    {
        static Facebook s_Instance;

        public static Facebook instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new Facebook();
                return s_Instance;
            }
        }

        // completionHandler(error, result) on the next frame: result is a Dictionary<string, object>
        // as the real client decodes it; error is set (result null) without a session or for another path.
        public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            AnswerRunner.post(delegate
            {
                string error = null;
                object result = null;
                string node = path.Trim('/');
                if (node.IndexOf('?') >= 0) node = node.Substring(0, node.IndexOf('?'));

                object fields;
                if (!FacebookAndroid.sessionOpen)
                    error = "An active access token must be used to query information about the current user.";
                else if (node == "me")
                    result = FacebookStandInUser.current.me(parameters != null && parameters.TryGetValue("fields", out fields) ? fields as string : null);
                else if (node == "me/friends")
                    result = FacebookStandInUser.current.appFriends();
                else if (node.EndsWith("/picture"))
                    result = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", FacebookStandInUser.current.pictureUrl } } } };
                else
                    error = "Unsupported graph path: " + path;

                if (completionHandler != null) completionHandler(error, result);
            });
        }
    }

    public enum HTTPVerb
    {
        GET
    }
}
