// Stands in for the phone's app store billing (a store, not rebuilt). Every purchase answers
// unpaid and nothing is owned to restore; only a test's own call (PaidAnswer, internal to the
// tests) makes it answer paid.
using System;
using System.Collections.Generic;

namespace Billing
{
    public class Receipt
    {
        public float Price;
        public string Currency;
    }

    public static class Store
    {
        internal static Receipt PaidAnswer;
        private static readonly List<string> owned = new List<string>();

        /// <summary>Answers with the receipt, or null when not paid.</summary>
        public static void Purchase(string productId, Action<string, Receipt> answer)
        {
            Console.WriteLine($"[Store] purchase {productId}: {(PaidAnswer == null ? "not paid" : "paid")}");
            if (PaidAnswer != null) owned.Add(productId);
            answer(productId, PaidAnswer);
        }

        public static void Restore(Action<string, Receipt> restored)
        {
            Console.WriteLine($"[Store] restore: {owned.Count} owned");
            owned.ForEach(id => restored(id, PaidAnswer));
        }

        internal static void Clear()
        {
            PaidAnswer = null;
            owned.Clear();
        }
    }
}
