// Stand-in for the store's in-app billing. It answers "not paid" unless a test's own call sets
// answerPaid; a paid product stays owned until it is consumed. Answers come within the frames that
// the host runs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InAppBilling
{
    public static bool answerPaid;
    public static readonly List<string> owned = new List<string>();

    public static void Purchase(string productId, Action<bool, string> onResult)
    {
        Console.WriteLine("[billing] purchase " + productId);
        Engine.Later(() =>
        {
            if (answerPaid) owned.Add(productId);
            onResult(answerPaid, answerPaid ? productId : "The payment was not completed.");
        }, 0.5f);
    }

    public static void QueryInventory(Action<List<string>> onResult)
    {
        Engine.Later(() => onResult(new List<string>(owned)));
    }

    public static bool Consume(string productId) { return owned.Remove(productId); }
}
