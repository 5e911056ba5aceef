/*
 * Shows this button only if ShopManager.shopEnabled is true when Start runs. It forwards purchase
 * clicks to the ShopManager on the object named OpenIABEventManager.
 */
using UnityEngine;

using System.Security.Cryptography;
using UnityEngine.UI;
using OnePF;



public class ShopButton : MonoBehaviour
{
    void Start() 
    { 
        if( ShopManager.shopEnabled == true )
        {
            gameObject.SetActive(true);
        }
        else 
        {
            gameObject.SetActive(false);
        }
    }

    public void PurchasePremium()
    {
        ShopManager shopManager = GameObject.Find ("OpenIABEventManager").GetComponent<ShopManager> ();
        shopManager.PurchasePremium ();
    }
}
