/*
 * Singleton MonoBehaviour that connects the game to the Trialpay offer wall and credits earned
 * currency. Init registers this GameObject's name and CallbackTrialPay with the native integration
 * so the native side can message it. That callback polls the balance endpoint up to three times,
 * and a positive balance starts a checkout request. A "1" reply to the checkout shows an alert,
 * adds the balance to currency item 2 and posts a log through RequestTPLog. TPbalance and
 * TPtransactionID are shared by these coroutines and RequestTPLog.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using TALTETRA;
using UnityEngine;

public class TrialpayManager : MonoBehaviour
{
    private static TrialpayManager _instance;
    private ITrialpayIntegration trialPayIntegration;

    //<TRIAL PAY>
    public int TPbalance;
    public string TPsid = "garmerel_test";
    public string TPvic = "YOUR_TRIALPAY_VIC";
    public string TPtransactionID = string.Empty;
    //</TRIAL PAY>

    public static TrialpayManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(TrialpayManager)) as TrialpayManager;

                // CreateInstance does nothing if FindObjectOfType already found a manager.
                CreateInstance();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Keeps the first manager; a later copy destroys its GameObject before registering, so
        // only one receives native callbacks.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        Init();
    }

    private void Init()
    {
        trialPayIntegration = TrialpayIntegration.getInstance();
        // The registered name must match this GameObject's name, because Unity messages are
        // addressed by it; CreateInstance sets it to "TrialpayManager".
        trialPayIntegration.registerUnitySendMessage(this.name, "CallbackTrialPay");
    }

    private void GetBalance()
    {
        StartCoroutine(GettingBalance());
    }

    private IEnumerator GettingBalance()
    {
        // Example: a zero balance on all three tries ends after three 1 s waits and credits
        // nothing, while a balance of 5 on the first try stops the loop and starts checkout.
        for (int i = 0; i < 3; i++)
        {
            WWW www = new WWW("http://www.trialpay.com/api/balance/?vic=" + TPvic + "&sid=" + TPsid);
            yield return www;

            Debug.Log("response Balance TrialPay >>> " + www.text);

            // A body that isn't JSON makes JObject.Parse throw, which ends the coroutine.
            JObject jo = JObject.Parse(www.text);
            if (jo == null)
            {
                yield break;
            }

            if (jo["balance"] != null)
            {
                // If the value doesn't parse, TryParse sets TPbalance to 0; if the key is missing,
                // the previous value stays.
                int.TryParse(jo["balance"].ToString(), out TPbalance);
            }

            if (jo["last_transaction_id"] != null)
            {
                TPtransactionID = jo["last_transaction_id"].ToString();
            }

            if (TPbalance > 0)
            {
                StartCoroutine(CheckoutingBalance());
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator CheckoutingBalance()
    {
        WWW www = new WWW("http://www.trialpay.com/api/balance/?vic=" +
                          TPvic + "&sid=" + TPsid + "&balance=" + TPbalance + "&last_transaction_id=" + TPtransactionID);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("TrialPay " + www.error);
            yield break;
        }

		// Only a body of exactly "1" counts as success.
		string response = www.text == "1" ? "SUCCESS" : "ERROR";

        if (response == "SUCCESS")
        {
            string desc = LocaleManager.instance.GetItem("get-free-bows", "{count}", TPbalance);
            string title = LocaleManager.instance.GetItem("trialplay-success-alert-title");

            WindowsManager.instance.ShowInfo(title, desc);

            UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, TPbalance);

            RequestTPLog.PostLog(null);

            Debug.Log("SUCCESS Trial Pay, Your earn " + TPbalance + " money.");
        }
        else
        {
            Debug.Log("CHECKOUT ERROR");
        }
    }

	private void CallbackTrialPay()
	{
		Debug.Log("Trialpay callback");
		GetBalance();
	}

    public void OpenOfferWall()
    {
        NetworkChecker.CheckConnection(
            () =>
            {
                if (trialPayIntegration == null)
                {
                    Init();
                }

                trialPayIntegration.openOfferwall(TPvic, Debug.isDebugBuild ? "garmerel_test" : UserData.instance.uid);
            });
    }

    public static void CreateInstance()
    {
        if (_instance == null)
        {
            Debug.Log("Creating Trialpay Manager instance");
            string tpManagerObjectName = "TrialpayManager";
            var go = new GameObject(tpManagerObjectName);
            go.AddComponent<TrialpayManager>();
            GameObject _tpManager = Instantiate(go) as GameObject;
            _tpManager.name = tpManagerObjectName;
            _instance = _tpManager.GetComponent<TrialpayManager>();
        }
    }
}
