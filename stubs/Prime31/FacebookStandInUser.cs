// Stand-in hook (not Prime31 API): the Facebook user that the stand-in plug-in signs in; tests may change its fields or replace current.
using System.Collections.Generic;

namespace Prime31
{
    public class FacebookStandInUser
    {
        public static FacebookStandInUser current = new FacebookStandInUser();

        public string id = "100000000000001";
        public string name = "Stand-in User";
        public string email = "standin.user@example.com";
        public string gender = "male";       // null: the field is left out of "me"
        public string locale = "en_US";
        public bool likesPage;               // true: "me" holds "likes" (the page asked for in fields)
        public string pictureUrl = "";       // empty: the game skips the profile picture download
        // Friends who use the app, id -> name ("me/friends"; default recipients of app requests).
        public Dictionary<string, string> friends = new Dictionary<string, string>
        {
            { "100000000000002", "Friend One" },
            { "100000000000003", "Friend Two" }
        };

        // The "me" node with the fields the game asks for: id, name, email, gender, locale, likes, picture{data{url}}.
        internal Dictionary<string, object> me(string fields)
        {
            Dictionary<string, object> me = new Dictionary<string, object>();
            me["id"] = id;
            me["name"] = name;
            me["email"] = email;
            if (gender != null) me["gender"] = gender;
            me["locale"] = locale;
            if (likesPage)
            {
                string page = "";
                const string likesField = "likes.target_id(";
                int start = fields == null ? -1 : fields.IndexOf(likesField);
                if (start >= 0)
                {
                    start += likesField.Length;
                    int end = fields.IndexOf(')', start);
                    page = end < 0 ? fields.Substring(start) : fields.Substring(start, end - start);
                }
                Dictionary<string, object> liked = new Dictionary<string, object>();
                liked["id"] = page;
                me["likes"] = new Dictionary<string, object> { { "data", new List<object> { liked } } };
            }
            Dictionary<string, object> picture = new Dictionary<string, object>();
            picture["url"] = pictureUrl;
            me["picture"] = new Dictionary<string, object> { { "data", picture } };
            return me;
        }

        // The "me/friends" node: {"data": [{"id", "name"}, ...]}.
        internal Dictionary<string, object> appFriends()
        {
            List<object> data = new List<object>();
            foreach (KeyValuePair<string, string> friend in friends)
                data.Add(new Dictionary<string, object> { { "id", friend.Key }, { "name", friend.Value } });
            return new Dictionary<string, object> { { "data", data } };
        }
    }
}
