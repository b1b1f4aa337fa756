// Stand-in for Amazon Insights analytics: custom events are kept in a list (nothing is sent).
using System.Collections.Generic;

public static class AmazonInsights
{
    // Stand-in hook: every event registered, as (name, attribute), in order.
    public static readonly List<KeyValuePair<string, KeyValuePair<string, string>>> recordedEvents = new List<KeyValuePair<string, KeyValuePair<string, string>>>();

    public static void registerCustomEvent(string name, KeyValuePair<string, string> attribute)
    {
        recordedEvents.Add(new KeyValuePair<string, KeyValuePair<string, string>>(name, attribute));
    }
}
