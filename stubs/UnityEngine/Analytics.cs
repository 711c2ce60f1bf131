// Stands in for Unity Analytics (UnityEngine.Analytics; an analytics service, not rebuilt): prints
// each event with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine($"[Unity Analytics] {customEventName} {string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))}");
    }
}
