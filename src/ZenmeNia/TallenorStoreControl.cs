using System;
using Game;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// The store products over the billing service; a product's id is the name of its TallenorStoreID.
    /// </summary>
    public class TallenorStoreControl
    {
        [Inject]
        public IBillingService billingService { get; set; }

        public bool IsPurchased(TallenorStoreID storeID)
        {
            return storeID != TallenorStoreID.None && billingService.IsPurchased(storeID.ToString());
        }

        public void Purchase(TallenorStoreID storeID, Action<bool> onDone)
        {
            TallenorFlurry.LogEvent("Store_Purchase_" + storeID);
            billingService.Purchase(storeID.ToString(), onDone);
        }
    }
}
