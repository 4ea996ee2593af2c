// Stand-in for the Ultimate Mobile billing plugin (Stan's Assets: UM_InAppPurchaseManager, the iOS
// manager, SA_Singleton, the example base class and ComboBox). It answers UNPAID: Init() connects
// at once ("on_billing_connect_finished" with success), the product list is read from
// Resources/InAppProducts (a JSON file shipped in src/Resources), Purchase() finishes at once
// ("on_purchase_flow_finished") with isSuccess false, and restoring finds nothing. The answer comes
// from UM_InAppPurchaseManager.PurchaseAnswer, which is internal: only the tests assembly can put a
// paying answer in, and a world reset puts the unpaid one back.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SimpleJSON;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

/// <summary>A component singleton: the scene's instance, or one made on a new persistent object.</summary>
public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
    static T _instance;
    public static T instance
    {
        get
        {
            if (PluginState.Gone(_instance))
            {
                _instance = FindObjectOfType<T>();
                if (PluginState.Gone(_instance))
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
    public static bool HasInstance { get { return !PluginState.Gone(_instance); } }
}

public class GoogleProductTemplate
{
    public string SKU, title, description, price;
}

public class UM_InAppProduct
{
    public string id;
    public bool IsConsumable;
    public GoogleProductTemplate AndroidTemplate = new GoogleProductTemplate();
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
    public string message;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
}

/// <summary>The products set up for the game, read from Resources/InAppProducts.json.</summary>
public class UltimateMobileSettings
{
    static UltimateMobileSettings instance;
    public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();

    public static UltimateMobileSettings Instance
    {
        get
        {
            if (instance != null) return instance;
            var s = new UltimateMobileSettings();
            var file = Resources.Load<TextAsset>("InAppProducts");
            if (file == null) return s; // not cached: the file may be registered later
            JSONNode list = JSON.Parse(file.text)["products"];
            for (int i = 0; i < list.Count; i++)
            {
                JSONNode p = list[i];
                s.InAppProducts.Add(new UM_InAppProduct
                {
                    id = p["id"],
                    IsConsumable = p["consumable"].Value == "true",
                    AndroidTemplate = new GoogleProductTemplate { SKU = p["sku"], title = p["title"], description = p["description"], price = p["price"] }
                });
            }
            return instance = s;
        }
    }

    public UM_InAppProduct GetProductById(string id) { return InAppProducts.Find(p => p.id == id); }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public const string ON_PURCHASE_FLOW_FINISHED = "on_purchase_flow_finished";
    public const string ON_BILLING_CONNECT_FINISHED = "on_billing_connect_finished";

    static readonly Func<UM_InAppProduct, bool> Unpaid = p => false;
    Func<UM_InAppProduct, bool> answer = Unpaid;
    bool offline, connected;

    /// <summary>Tests only (internal): whether the store takes the payment for a product. Unpaid by
    /// default; null means unpaid; it resets with the world.</summary>
    internal static Func<UM_InAppProduct, bool> PurchaseAnswer { get { return instance.answer; } set { instance.answer = value ?? Unpaid; } }
    /// <summary>Tests only (internal): the store cannot be reached, so connecting fails. Resets with the world.</summary>
    internal static bool Offline { get { return instance.offline; } set { instance.offline = value; } }

    public bool IsConnected { get { return connected; } }

    public void Init()
    {
        connected = !offline;
        Debug.Log("Billing: connect " + (connected ? "succeeded" : "failed"));
        dispatch(ON_BILLING_CONNECT_FINISHED, new UM_BillingConnectionResult
        {
            isSuccess = connected,
            message = connected ? "Billing connected" : "Billing unavailable"
        });
    }

    public void Purchase(string productId)
    {
        var product = UltimateMobileSettings.Instance.GetProductById(productId);
        var result = new UM_PurchaseResult { product = product, isSuccess = product != null && !offline && answer(product) };
        Debug.Log("Billing: purchase " + productId + (result.isSuccess ? " paid" : " not paid"));
        dispatch(ON_PURCHASE_FLOW_FINISHED, result);
    }
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
    public const string RESTORE_TRANSACTION_COMPLETE = "restore_transaction_complete";

    /// <summary>Nothing was bought, so nothing is restored; the completion event carries no product.</summary>
    public void restorePurchases()
    {
        Debug.Log("Billing: restore purchases, nothing to restore");
        dispatch(RESTORE_TRANSACTION_COMPLETE, null);
    }
}

/// <summary>Base of the plugin's example screens (UM_BillingExample); the game uses none of its helpers.</summary>
public class BaseIOSFeaturePreview : MonoBehaviour { }

/// <summary>The plugin's drop-down list helper; the game only declares a field of this type.</summary>
public class ComboBox { }
