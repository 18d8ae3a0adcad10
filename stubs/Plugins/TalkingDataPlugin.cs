// Stand-in for the TalkingData analytics plugin: events are logged instead of reported to the service.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataPlugin
{
    public static void TrackEvent(string actionId) => Debug.Log("TalkingData event: " + actionId);

    public static void TrackEventWithLabel(string actionId, string actionLabel) =>
        Debug.Log("TalkingData event: " + actionId + " [" + actionLabel + "]");

    public static void TrackEventWithParameters(string actionId, string actionLabel, Dictionary<string, object> parameters) =>
        Debug.Log("TalkingData event: " + actionId + " [" + actionLabel + "] {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
}
