// Stand-in for the Unibill billing plug-in and its app store, which these machines lack. It reads the game's
// inventory (src/inventory.txt). The store answers unpaid: every purchase fails, unless a test's own call
// sets storeAnswersPaid, which nothing outside the tests can reach.
using System;
using System.IO;
using System.Linq;

public enum UnibillState { SUCCESS }

public class PurchasableItem
{
    public string Id;
}

public class PurchaseEvent
{
    public PurchasableItem PurchasedItem;
}

public class PurchaseFailedEvent
{
    public PurchasableItem PurchasedItem;
    public string Reason;
}

public static class Unibiller
{
    internal static bool storeAnswersPaid;

    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseDeferred;

    public static PurchasableItem[] AllPurchasableItems { get; private set; }

    public static void Initialise()
    {
        AllPurchasableItems = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "inventory.txt"))
            .Select(line => new PurchasableItem { Id = line.Split(' ')[0] }).ToArray();
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        if (storeAnswersPaid)
        {
            onPurchaseCompleteEvent?.Invoke(new PurchaseEvent { PurchasedItem = item });
        }
        else
        {
            onPurchaseFailed?.Invoke(new PurchaseFailedEvent { PurchasedItem = item, Reason = "the store answered unpaid" });
        }
    }
}
