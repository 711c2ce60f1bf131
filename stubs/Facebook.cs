// Stands in for the Facebook SDK (Facebook.Unity; a sign-in and analytics service, not rebuilt). The
// login logs the user in; events and purchases are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn { get; internal set; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action callback)
        {
            IsLoggedIn = true;
            Console.WriteLine("[Facebook] logged in with " + string.Join(", ", permissions));
            callback();
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters) =>
            Console.WriteLine($"[Facebook] {logEvent} {string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))}");

        public static void LogPurchase(float logPurchase, string currency) => Console.WriteLine($"[Facebook] purchase {logPurchase} {currency}");
    }
}
