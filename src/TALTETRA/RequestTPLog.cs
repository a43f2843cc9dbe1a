/*
 * Posts the current user's Trialpay balance and transaction id as a form to the billing-offer
 * endpoint, on the try host when PFEvents.MakeTryRequests is set; the request is started and not
 * awaited.
 */
using System;
using TALTETRA;
using UnityEngine;

namespace TALTETRA
{
    public class RequestTPLog : Request
    {
        public static void PostLog(Action<ResponseStatus, string> callback)
        {
            WWWForm form = new WWWForm();

            form.AddField("uid", UserData.instance.uid);
            form.AddField("amount", TrialpayManager.instance.TPbalance);
            form.AddField("transaction_id", TrialpayManager.instance.TPtransactionID);
            form.AddField("platform", "and");

            string url = PFEvents.MakeTryRequests ? "http://try-api.gamehost.example" : "http://api.gamehost.example";

            // call
            new WWW(url + "/mobile_billing_offer.php", form);
        }
    }
}
