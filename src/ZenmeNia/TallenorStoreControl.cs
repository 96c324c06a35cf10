using System;
using Game;
using strange.extensions.signal.impl;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// Dispatched when a purchase has gone through, so that views update what it unlocks.
    /// </summary>
    public class TallenorStoreUpdateStateSignal : Signal
    {
    }

    /// <summary>
    /// The store products over the billing service; a product's id is the name of its TallenorStoreID.
    /// </summary>
    public class TallenorStoreControl
    {
        [Inject]
        public IBillingService billingService { get; set; }

        [Inject]
        public TallenorStoreUpdateStateSignal storeUpdateStateSignal { get; set; }

        public bool IsPurchased(TallenorStoreID storeID)
        {
            return storeID != TallenorStoreID.None && billingService.IsPurchased(storeID.ToString());
        }

        public void Purchase(TallenorStoreID storeID, Action<bool> onDone)
        {
            TallenorFlurry.LogEvent("Store_Purchase_" + storeID);
            billingService.Purchase(storeID.ToString(), success =>
            {
                if (success)
                {
                    storeUpdateStateSignal.Dispatch();
                }
                onDone?.Invoke(success);
            });
        }
    }
}
