/*
 * Receives AppsFlyer SDK callbacks. Conversion and attribution callbacks do nothing. The
 * receipt-validation and billing callbacks map to AppsFlyerController.iapValidationCallback with
 * true or false, and that method's body is empty.
 */
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    public void didReceiveConversionData(string conversionData)
    {
    }

    public void didReceiveConversionDataWithError(string error)
    {
    }

    public void onAppOpenAttribution(string validateResult)
    {
    }

    public void onAppOpenAttributionFailure(string error)
    {
    }
    
    public void didFinishValidateReceipt(string validateResult)
    {
        AppsFlyerController.iapValidationCallback (true);
    }
    
    public void didFinishValidateReceiptWithError(string error)
    {
        AppsFlyerController.iapValidationCallback (false);
    }

    public void onInAppBillingSuccess()
    {
        AppsFlyerController.iapValidationCallback (true);
    }
    
    public void onInAppBillingFailure(string error)
    {
        AppsFlyerController.iapValidationCallback (false);
    }
}
