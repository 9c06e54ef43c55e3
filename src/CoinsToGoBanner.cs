/*
 * Shows how many coins are still needed to reach 100, and goes negative once the wallet is over
 * 100.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsToGoBanner : MonoBehaviour
{

    public Text label;

    void panelWillMoveIn()
    {
        string label = LocalizationController.stringForKey("COINS_TO_GO"); 
        int toGo = 100 - EconomyController.playerWallet();
        label = label.Replace("<1>", toGo.ToString());
        this.label.text = label;
    }    
}
