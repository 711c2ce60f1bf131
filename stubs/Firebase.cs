// Stands in for the Firebase Analytics plug-in (Firebase.Analytics; an analytics service, not
// rebuilt): prints each event with its parameters.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, object parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string ParameterPrice = "price";
        public const string ParameterCurrency = "currency";

        /// <summary>
        /// Only prints here; the real call switches the app's analytics collection on or off.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled) => Console.WriteLine("[Firebase] collection enabled: " + enabled);

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Console.WriteLine($"[Firebase] {name} {string.Join(", ", parameters.Select(p => p.name + "=" + p.value))}");
    }
}
