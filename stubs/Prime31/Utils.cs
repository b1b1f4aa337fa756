// Stand-in for Prime31's helpers: Utils.logObject and the string extension parseQueryString.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        // Logs dictionaries and lists with their contents.
        public static void logObject(object obj)
        {
            StringBuilder sb = new StringBuilder();
            describe(obj, sb);
            Debug.Log(sb.ToString());
        }

        static void describe(object obj, StringBuilder sb)
        {
            if (obj == null)
            {
                sb.Append("null");
            }
            else if (obj is IDictionary)
            {
                sb.Append("{ ");
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    if (!first) sb.Append(", ");
                    first = false;
                    sb.Append(entry.Key).Append(": ");
                    describe(entry.Value, sb);
                }
                sb.Append(" }");
            }
            else if (obj is IList)
            {
                sb.Append("[ ");
                bool first = true;
                foreach (object item in (IList)obj)
                {
                    if (!first) sb.Append(", ");
                    first = false;
                    describe(item, sb);
                }
                sb.Append(" ]");
            }
            else
            {
                sb.Append(obj);
            }
        }
    }

    public static class StringExtensions
    {
        // The query of a url (or of the whole string when it has no '?') as decoded key -> value pairs.
        public static Dictionary<string, string> parseQueryString(this string self)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string query = self.IndexOf('?') >= 0 ? self.Substring(self.IndexOf('?') + 1) : self;
            if (query.IndexOf('#') >= 0) query = query.Substring(0, query.IndexOf('#'));
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq >= 0 ? pair.Substring(0, eq) : pair;
                string value = eq >= 0 ? pair.Substring(eq + 1) : string.Empty;
                result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return result;
        }
    }
}
