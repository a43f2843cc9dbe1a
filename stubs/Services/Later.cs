// Shared by the vendor SDK stand-ins: their answers come later, never inside the call (an SDK calls back from the
// device), whether the device is online, and the billing store (prices and the test switch for paid purchases).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    /// <summary>The store behind the billing stand-ins (Unity IAP and Prime31 Google IAB).</summary>
    public static class Store
    {
        /// <summary>Test switch: while true the store answers purchases as paid. Nothing in the game or host sets it;
        /// only a test's own call may.</summary>
        public static bool AnswerPaid;

        /// <summary>Price of a product: setting store_prices ("default=99, adfree=149, ..."), else 99.</summary>
        internal static decimal PriceOf(string id)
        {
            decimal fallback = 99m;
            foreach (string pair in Settings.Get("store_prices", "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                if (kv.Length != 2 || !decimal.TryParse(kv[1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal p)) continue;
                if (kv[0].Trim() == id) return p;
                if (kv[0].Trim() == "default") fallback = p;
            }
            return fallback;
        }

        internal static string Currency => Settings.Get("store_currency", "RUB");
        internal static string PriceText(decimal price) => price.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>Runs the stand-ins' answers at the next update of a persistent object made when first needed (as the
    /// SDKs keep an object of their own in the scene): in this frame when the call came before that update, else in
    /// the next frame; frames = N waits N such updates.</summary>
    internal static class Later
    {
        sealed class Item { public int due; public Action action; }
        static readonly List<Item> queue = new List<Item>();
        static SdkCallbacks runner;
        static int tick; // the runner's updates so far: an answer comes on the runner's next update after the call, or later

        internal static bool Online => Settings.GetBool("network", true);

        internal static void Run(Action action, int frames = 1)
        {
            if (runner == null)
            {
                queue.Clear(); // a new engine world: what the old one waited for is gone
                var go = new GameObject("SDK callbacks");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<SdkCallbacks>();
            }
            queue.Add(new Item { due = tick + Math.Max(1, frames), action = action });
        }

        internal static void Due()
        {
            tick++;
            foreach (Item item in queue.Where(i => tick >= i.due).ToList())
            {
                queue.Remove(item);
                try { item.action(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    internal sealed class SdkCallbacks : MonoBehaviour
    {
        void Update() => Later.Due();
    }
}
