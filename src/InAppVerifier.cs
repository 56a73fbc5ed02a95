/*
 * Checks a Unity IAP purchase by posting its receipt to a verification server, then reports the
 * outcome through one of three caller-supplied callbacks. Each public entry point only starts a
 * coroutine on this component, so the result arrives on a later frame, not when the call returns.
 * The chosen strength decides how far the check goes: DontVerify and LocalVerify succeed at once,
 * ReceiptVerify stops at the server answer, and ReceiptAndIDVerify goes on to the transaction ID
 * step. A reply containing the validated marker counts as success, a timeout counts as a server
 * error, and any other reply counts as a failure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;

public class InAppVerifier : MonoBehaviour 
{
    /// <summary>
    /// Endpoints that the iOS and Android coroutines post to.
    /// </summary>
    const string kiOSServerURL = "https://iap-verify.example/iap/v-apple/";
    const string kAndroidServerURL = "https://iap-verify.example/iap/v-android/";
    /// <summary>
    /// The reply is searched for these markers as substrings. The validated marker is tested first,
    /// so it wins if more than one marker is present.
    /// </summary>
    const string kValidatedSign = "VALIDATED";
    const string kNotValidatedSign = "NOT VALID";
    const string kValidateErrorSign = "VALIDATEERROR";

    const string kInAppParseClassName = "InApp";
    const string kInAppParseKey = "transID";

    /// <summary>
    /// Polling interval of the request loop. With the default timeout of 8 s, the loop makes about
    /// 80 passes.
    /// </summary>
    const float kCheckPeriod = 0.1f;//sec

    /// <summary>
    /// Seconds to wait for the server before reporting a server error. The countdown drops by
    /// kCheckPeriod on each pass, and each pass waits at least that long, so the real wait can run
    /// a little longer.
    /// </summary>
    [SerializeField]
    float _checkTimeout=8;//sec

    /// <summary>
    /// Sent as the password field of the iOS request body.
    /// </summary>
    [SerializeField]
    string _iOSPrivateKey=string.Empty;

    /// <summary>
    /// Sent as the pkl field of the Android request body, next to the sandbox key in pks.
    /// </summary>
    [SerializeField]
    string _googlePublicLiveKey = string.Empty;
    [SerializeField]
    string _googlePublicSandboxKey = string.Empty;

    string _newReceipt = string.Empty;

    /// <summary>
    /// None of the shown coroutines makes a network call for DontVerify or LocalVerify.
    /// </summary>
    public enum VerificationStrenght
    {
        DontVerify,//dont want to validate
        LocalVerify,
        ReceiptVerify,//verified via server
        ReceiptAndIDVerify,
    }

    /// <summary>
    /// Each run that completes invokes one of these three callbacks, and passes it the same Product
    /// it was given.
    /// </summary>
    public delegate void VerifySuccess(Product product);
    public delegate void VerifyFail(Product product);
    public delegate void VerifyServerError(Product product);

    /// <summary>
    /// Returns at once. The coroutine runs on this component, so it stops if the GameObject is
    /// disabled or destroyed before the reply arrives.
    /// </summary>
    public void VerifyPurchaseIOS(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptVerify, bool mustBeUnique = false)
    {
        StartCoroutine(VerifyPurchaseIOSAppStoreCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght, mustBeUnique));
    }

    /// <summary>
    /// Returns at once and starts the Android coroutine. The only difference from the iOS call is
    /// that mustBeUnique is not taken.
    /// </summary>
    public void VerifyPurchaseAndroidGoogle(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptVerify)
    {
        StartCoroutine(VerifyPurchaseAndroidGoogleCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
    }

    /// <summary>
    /// A Unity IAP Google receipt holds its Payload as a JSON string, and that string in turn holds
    /// json and signature fields. This is why the constructor parses twice.
    /// </summary>
    class GooglePurchaseData
    {
        public string inAppPurchaseData;
        public string inAppDataSignature;

        public GooglePurchaseData(string receipt)
        {
            try
            {
                GooglePurchaseReceipt reciept = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
                GooglePurchasePayload payload = JsonUtility.FromJson<GooglePurchasePayload>(reciept.Payload);

                inAppPurchaseData = payload.json;
                inAppDataSignature = payload.signature;
            }
            catch
            {
                // If either parse throws, both fields are set to empty, and GetVerifierReceiptData
                // then returns an empty string.
                Debug.Log("Verifyer: Could not parse receipt: " + receipt);

                inAppPurchaseData = string.Empty;
                inAppDataSignature = string.Empty;
            }
        }

        /// <summary>
        /// data is inserted raw because it is already JSON, while signature is wrapped in quotes.
        /// Example: data {"a":1} and signature xyz give { "data":{"a":1}, "signature":"xyz"}.
        /// </summary>
        public string GetVerifierReceiptData()
        {
            if (string.IsNullOrEmpty(inAppPurchaseData) || string.IsNullOrEmpty(inAppDataSignature))
            {
                return string.Empty;
            }
            else
            {
                return "{ \"data\":" + inAppPurchaseData + ", \"signature\":\"" + inAppDataSignature + "\"" + "}";
            }
        }

        /// <summary>
        /// JsonUtility maps fields by exact name, so these names must match the JSON keys.
        /// </summary>
        [System.Serializable]
        private struct GooglePurchaseReceipt
        {
            public string Payload;
        }

        [System.Serializable]
        private struct GooglePurchasePayload
        {
            public string json;
            public string signature;
        }
    }

    /// <summary>
    /// JsonUtility fills these fields by matching the Store, TransactionID and Payload keys. The
    /// iOS path reads only Payload.
    /// </summary>
    [System.Serializable]
    public class ReceiptInfo
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    IEnumerator VerifyPurchaseIOSAppStoreCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght, bool mustBeUnique)
    {
        ReceiptInfo rInfo = JsonUtility.FromJson<ReceiptInfo>(product.receipt);
        
            string _receipt = rInfo.Payload;

        // This test comes before any request, so DontVerify never sends anything.
        if (verificationStrenght == VerificationStrenght.DontVerify)
        {
            Debug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }

        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        // LocalVerify reports success without checking anything in this coroutine.
        if (verificationStrenght == VerificationStrenght.LocalVerify)
        {
            VSuccsessFunc(product);
            
            yield break;
        }

        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        // The body is UTF-8 JSON with two string fields. The payload and the key are placed
        // between quotes as they are.
        string _quary = "{\"receiptdata\":\"" + _receipt + "\",\"password\":\"" + _iOSPrivateKey + "\"}";
        byte[] _postData = System.Text.Encoding.UTF8.GetBytes(_quary);
        var _headers = new System.Collections.Generic.Dictionary<string, string>();
        _headers.Add("Content-Type", "application/json");
        // A local copy, so each run starts a fresh countdown from the inspector value.
        float _timeOut = _checkTimeout;
        WWW _www = new WWW(kiOSServerURL, _postData, _headers);
        // The loop polls instead of yielding the WWW object directly, so that the wait can be
        // capped.
        while (!_www.isDone && _timeOut > 0)
        {
            _timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }
        // The request is still running after the budget. A timeout is the only path in either
        // coroutine that reports a server error.
        if (!_www.isDone)
        {
            Debug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
            yield break;
        }
        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");
        string _returnText = _www.text;
        // The check looks for the marker anywhere in the reply text.
        if(_returnText.Contains(kValidatedSign))
        {
            // Only ReceiptAndIDVerify gets past this point, because the two weaker strengths have
            // already returned.
            if (verificationStrenght == VerificationStrenght.ReceiptVerify)
            {
                VSuccsessFunc(product);
                yield break;
            }
            string _transactionID = null;
            Debug.Log(Time.realtimeSinceStartup + " Verifyer: Receipt valideted, starting transaction ID verification. ID = " + _transactionID);
            // This coroutine waits for the nested one, so it finishes only after the ID step has
            // invoked its callback.
            yield return StartCoroutine(IdVerifyCorutine(_transactionID, product, VSuccsessFunc, VFailFunc, VServerErrorFunc));
            yield break;
        }
        // Explicit negative markers and unrecognised replies both end in failure.
        if(_returnText.Contains(kNotValidatedSign)||_returnText.Contains(kValidateErrorSign))
        {
            VFailFunc(product);
            yield break;
        }
        VFailFunc(product);
        yield break;
    }

    IEnumerator VerifyPurchaseAndroidGoogleCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght)
    {
        // The receipt is parsed before the strength checks, so a malformed receipt is logged even
        // when verification is off.
        GooglePurchaseData _googleReceiptdata = new GooglePurchaseData(product.receipt);
        // Read from the product rather than from the receipt, and used only for the ID step.
        string _transactionID = product.transactionID;

        if (verificationStrenght == VerificationStrenght.DontVerify)
        {
            Debug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }

        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        if (verificationStrenght == VerificationStrenght.LocalVerify)
        {
            VSuccsessFunc(product);
            yield break;
        }
        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        string _receiptData = _googleReceiptdata.GetVerifierReceiptData();
        Debug.Log("Verifier: receiptdata: " + _receiptData);
        // receiptdata goes in without quotes because GetVerifierReceiptData returns a JSON object.
        // Both Google keys are sent along with it.
        string _quary = "{\"receiptdata\":" + _receiptData + ",\"pks\":\"" + _googlePublicSandboxKey + "\", \"pkl\":\"" + _googlePublicLiveKey + "\"}";
        
        Debug.Log(Time.realtimeSinceStartup + " Verifyer: quary:  " + _quary);
        byte[] _postData = System.Text.Encoding.UTF8.GetBytes(_quary);
        var _headers = new System.Collections.Generic.Dictionary<string, string>();
        _headers.Add("Content-Type", "application/json");
        float _timeOut = _checkTimeout;
        WWW _www = new WWW(kAndroidServerURL, _postData, _headers);
        while (!_www.isDone && _timeOut > 0)
        {
            _timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }
        if (!_www.isDone)
        {
            Debug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
            yield break;
        }
        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");
        string _returnText = _www.text;
        if (_returnText.Contains(kValidatedSign))
        {
            if (verificationStrenght == VerificationStrenght.ReceiptVerify)
            {
                VSuccsessFunc(product);
                yield break;
            }
            if (verificationStrenght == VerificationStrenght.ReceiptAndIDVerify)
            {
                Debug.Log(Time.realtimeSinceStartup + " Verifyer: Receipt valideted, starting transaction ID verification. ID = " + _transactionID);
                yield return StartCoroutine(IdVerifyCorutine(_transactionID, product, VSuccsessFunc, VFailFunc, VServerErrorFunc));
            }
            else
            {
                VSuccsessFunc(product);
            }
        }
        else if(_returnText.Contains(kNotValidatedSign)||_returnText.Contains(kValidateErrorSign))
        {
            VFailFunc(product);
            yield break;
        }
        else
        {
            VFailFunc(product);
            yield break;
        }
    }

    /// <summary>
    /// Reached only after the server has validated a receipt under ReceiptAndIDVerify. It logs,
    /// then reports success in the same frame.
    /// </summary>
    IEnumerator IdVerifyCorutine(string transactionID, Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc)
    {
        Debug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation transaction OK");
        VSuccsessFunc(product);
        yield break;
    }
}
