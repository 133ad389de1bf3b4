using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

/// <summary>
/// Buys the primary store products (gold) through MSDK, and gives them through the primary trade profile commands
/// </summary>
public class InAppPurchasesHandler : MonoBehaviour
{
    public delegate void PurchaseCompletedCallback(bool success, string message, msdk_TransactionStatus status);

    private static InAppPurchasesHandler _instance;

    public static InAppPurchasesHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("InAppPurchasesHandler");
                _instance = go.AddComponent<InAppPurchasesHandler>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    private bool _purchaseInProgress;

    public void InitializeInAppPurchases()
    {
        if (!MSDK.IAPManager_IsInitialised())
        {
            MSDK.IAPManager_Initialise();
        }
    }

    public List<PrimaryStoreProduct> getPrimaryStoreProducts()
    {
        List<PrimaryStoreProduct> products = new List<PrimaryStoreProduct>();
        MSDK.msdk_PrimaryStoreItem[] items = MSDK.PrimaryStore_GetItems();

        for (int i = 0; i < items.Length; i++)
        {
            PrimaryStoreProduct product = new PrimaryStoreProduct(items[i]);
            if (product.IsValid)
            {
                products.Add(product);
            }
        }

        products.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        return products;
    }

    public int getCurrencyAmountFromProduct(string productId)
    {
        DynamicStore dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;
        if (dynamicStore == null)
        {
            return 0;
        }

        DynamicStorePrimaryTrade trade = dynamicStore.GetPrimaryTradeByProductId(productId);
        if (trade == null || trade.result == null || trade.result.items == null)
        {
            return 0;
        }

        int amount = 0;
        foreach (DynamicStoreSecondaryPackItem item in trade.result.items)
        {
            if (item.item_id == DynamicStoreItemId.CURRENCY)
            {
                amount += int.Parse(item.amount);
            }
        }

        return amount;
    }

    public void executePurchase(string productId, int count, PurchaseCompletedCallback callback)
    {
        if (_purchaseInProgress)
        {
            TriggerCallback(callback, false, "A purchase is already in progress.", msdk_TransactionStatus.MSDK_TX_STATUS_PENDING);
            return;
        }

        _purchaseInProgress = true;
        InitPrimaryTradeProfileCommand command = new InitPrimaryTradeProfileCommand { ProductId = productId };
        Menu.ClientProfileSession.RequestProfileCommand(command, (sender, e) => PrimaryTradeInitializedHandler(e, productId, count, callback));
    }

    /// <summary>
    /// Gives a purchase that was paid but whose trade was not executed yet
    /// </summary>
    public void checkPendingPurchase(PurchaseCompletedCallback callback)
    {
        PurchaseData pendingPurchase = Menu.ClientProfileSession.PendingPurchase;
        if (_purchaseInProgress || pendingPurchase == null || pendingPurchase.isEmpty)
        {
            return;
        }

        _purchaseInProgress = true;
        ExecutePrimaryTrade(pendingPurchase, callback);
    }

    public void restorePurchases()
    {
        StartCoroutine(RestorePurchases());
    }

    private IEnumerator RestorePurchases()
    {
        MSDK.PrimaryStore_CallRestore();

        while (MSDK.PrimaryStore_StatusRestore() == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return null;
        }

        MSDK.msdk_Transaction[] transactions = MSDK.PrimaryStore_StatusRestore() == MSDK.msdk_Status.MSDK_SUCCESS ? MSDK.PrimaryStore_ResultRestore() : new MSDK.msdk_Transaction[0];
        MSDK.PrimaryStore_ReleaseRestore();

        Debug.Log("[InAppPurchases] Restored purchases: " + transactions.Length);

        for (int i = 0; i < transactions.Length; i++)
        {
            if (transactions[i].status == msdk_TransactionStatus.MSDK_TX_STATUS_SUCCESS)
            {
                Menu.ClientProfileSession.PendingPurchase = new PurchaseData(transactions[i].productId, transactions[i].purchaseNumber, transactions[i].transactionId);
                checkPendingPurchase(null);
            }
        }
    }

    private void PrimaryTradeInitializedHandler(NodeProfileEventArgs e, string productId, int count, PurchaseCompletedCallback callback)
    {
        string purchaseNumber = null;
        ProfileTaskCompleteEventArgs taskArgs = e as ProfileTaskCompleteEventArgs;
        if (e.success && taskArgs != null && taskArgs.output != null)
        {
            PrimaryTradeInitOutput output = taskArgs.output.data as PrimaryTradeInitOutput;
            if (output != null)
            {
                purchaseNumber = output.PurchaseNumber;
            }
        }

        if (string.IsNullOrEmpty(purchaseNumber))
        {
            _purchaseInProgress = false;
            TriggerCallback(callback, false, e.errorMessage, msdk_TransactionStatus.MSDK_TX_STATUS_FAILED);
            return;
        }

        Menu.ClientProfileSession.PendingPurchase = new PurchaseData(productId, purchaseNumber, string.Empty);
        StartCoroutine(Purchase(productId, purchaseNumber, count, callback));
    }

    private IEnumerator Purchase(string productId, string purchaseNumber, int count, PurchaseCompletedCallback callback)
    {
        MSDK.PrimaryStore_CallPurchase(productId, purchaseNumber, count);

        while (MSDK.PrimaryStore_StatusPurchase() == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return null;
        }

        MSDK.msdk_Transaction transaction = MSDK.PrimaryStore_ResultPurchase();
        MSDK.PrimaryStore_ReleasePurchase();

        if (transaction != null && transaction.status == msdk_TransactionStatus.MSDK_TX_STATUS_SUCCESS)
        {
            Debug.Log("[InAppPurchases] Product " + productId + " paid, transaction " + transaction.transactionId);
            PurchaseData purchase = new PurchaseData(productId, purchaseNumber, transaction.transactionId);
            Menu.ClientProfileSession.PendingPurchase = purchase;
            ExecutePrimaryTrade(purchase, callback);
        }
        else
        {
            Menu.ClientProfileSession.PendingPurchase = null;
            _purchaseInProgress = false;

            string message = transaction != null ? transaction.message : string.Empty;
            msdk_TransactionStatus status = transaction != null ? transaction.status : msdk_TransactionStatus.MSDK_TX_STATUS_FAILED;
            Debug.Log("[InAppPurchases] Product " + productId + " not bought: " + message);
            TriggerCallback(callback, false, message, status);
        }
    }

    private void ExecutePrimaryTrade(PurchaseData purchase, PurchaseCompletedCallback callback)
    {
        ExecPrimaryTradeProfileCommand command = new ExecPrimaryTradeProfileCommand
        {
            ProductId = purchase.productId,
            PurchaseNumber = purchase.purchaseNumber,
            TransactionId = purchase.transactionId
        };
        Menu.ClientProfileSession.RequestProfileCommand(command, (sender, e) => PrimaryTradeExecutedHandler(e, callback));
    }

    private void PrimaryTradeExecutedHandler(NodeProfileEventArgs e, PurchaseCompletedCallback callback)
    {
        _purchaseInProgress = false;

        if (e.success)
        {
            Menu.ClientProfileSession.PendingPurchase = null;
            TriggerCallback(callback, true, string.Empty, msdk_TransactionStatus.MSDK_TX_STATUS_SUCCESS);
        }
        else
        {
            TriggerCallback(callback, false, e.errorMessage, msdk_TransactionStatus.MSDK_TX_STATUS_FAILED);
        }
    }

    private void TriggerCallback(PurchaseCompletedCallback callback, bool success, string message, msdk_TransactionStatus status)
    {
        if (callback != null)
        {
            callback(success, message, status);
        }
    }
}
