/*
 * Tests lockable item buttons: a coin purchase through the gold counter, a shortfall that opens
 * the gold buy popup, unlocking by video or in-app product, group B releasing sibling items, and
 * the gold counter's display. Each test calls Setup, which starts the world, registers the two
 * prefabs these flows spawn and builds a canvas with a gold HUD. Item then builds a button with
 * price, lock and free labels and initialises it from a lock record and the dress state model. The
 * assertions imply a starting balance of 500.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so these fields hold that test's canvas, HUD and
    /// gold text. Every test fills them by calling Setup first.
    /// </summary>
    public class LockTests
    {
        private GameObject m_Canvas;
        private GameGoldPlayControl m_Hud;
        private Text m_GoldText;

        private void Setup()
        {
            World.Start();
            World.Prefab("particle_getfree");
            World.Prefab("GoldBuyPopup");
            m_Canvas = World.Canvas();
            m_GoldText = m_Canvas.Child("GoldText", typeof(Text)).GetComponent<Text>();
            m_Hud = m_Canvas.Child("GoldHud").AddComponent<GameGoldPlayControl>()
                .Set("m_GoldText", m_GoldText)
                .Set("m_GoldIcon", m_Canvas.Child("GoldIcon").transform);
            // One step lets the HUD run before a test reads m_GoldText, which the first test
            // expects to show 500.
            EngineLoop.Step();
        }

        /// <summary>
        /// The button object is named by the item id. Its Price label holds the Text that the coin
        /// test reads as "120". The lock record reuses the id as its flurryKey, and price defaults
        /// to 0 for items that are not sold for coins.
        /// </summary>
        private GameButtonStateControl Item(GameObject parent, string id, TallenorLockType lockType, int price = 0)
        {
            var item = parent.Child(id);
            var priceLabel = item.Child("Price");
            priceLabel.Child("Text", typeof(Text));
            var control = item.AddComponent<GameButtonStateControl>()
                .Set("PriceLabel", priceLabel)
                .Set("LockLabel", item.Child("Lock"))
                .Set("GetFreeLabel", item.Child("Free"))
                .Set("m_GoldTrans", item.transform);
            var data = new TallenorLockableItemData { itemId = id, lockType = lockType, price = price, flurryKey = id };
            control.InitState(data, World.Get<TallenorDressStateModel>());
            return control;
        }

        private static RewardedVideoService Videos
        {
            // Casts to the concrete service to reach IsShowing and TestComplete. The cast throws
            // if another implementation is registered.
            get { return (RewardedVideoService)World.Get<IRewardedVideoService>(); }
        }

        [Fact]
        public void GoldItemIsBoughtThroughTheGoldCounter()
        {
            Setup();
            var item = Item(m_Canvas, "dress_07", TallenorLockType.Coins, 120);
            var released = 0;
            item.OnReleased = () => released++;
            Assert.Equal("120", item.GetComponentInChildren<Text>(true).text);
            Assert.Equal("500", m_GoldText.text);

            // Work debits 120 at once, leaving 500 - 120 = 380, and the counter shows it. The
            // release callback only fires after the one-unit run.
            item.Work();
            Assert.Equal(380, World.Get<GameGLDControl>().RoleProfileUnit.MainRoleCurrencyAmount);
            Assert.Equal("380", m_GoldText.text);
            Assert.Equal(0, released);
            EngineLoop.Run(1f);

            Assert.Equal(1, released);
            Assert.True(item.IsPurchased);
            Assert.True(World.Get<TallenorDressStateModel>().IsItemPurchased("dress_07"));
            Assert.False(item.transform.Find("Price").gameObject.activeSelf);
            Assert.NotNull(item.transform.Find("particle_getfree"));
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void ShortOfGoldOpensTheGoldBuyPopup()
        {
            Setup();
            var item = Item(m_Canvas, "dress_08", TallenorLockType.Coins, 900);
            // 900 exceeds the balance of 500, so the popup opens and no coins are taken.
            item.Work();
            Assert.Equal("GoldBuyPopup", TallenorMainController.Instance.popManager.Top.Path);
            Assert.Equal(500, World.Get<GameGLDControl>().RoleProfileUnit.MainRoleCurrencyAmount);
            Assert.False(item.IsPurchased);
        }

        [Fact]
        public void LockedItemUnlocksOnlyByAWatchedVideoOrAPaidProduct()
        {
            Setup();
            var item = Item(m_Canvas, "dress_09", TallenorLockType.RV);
            var released = 0;
            item.OnReleased = () => released++;
            Assert.True(item.IsLocked);
            Assert.True(item.transform.Find("Free").gameObject.activeSelf);

            item.Work();
            Assert.True(Videos.IsShowing);
            // A video reported as not completed leaves the item locked. The second Work with a
            // completed video unlocks it and fires the release exactly once.
            Videos.TestComplete(false);
            Assert.True(item.IsLocked);
            item.Work();
            Videos.TestComplete(true);
            Assert.False(item.IsLocked);
            Assert.Equal(1, released);

            var iapItem = m_Canvas.Child("iap").AddComponent<GameButtonStateControl>();
            // The in-app item has no dress state model and stays locked after Work, because
            // nothing completes a purchase.
            iapItem.InitState(new TallenorLockableItemData { itemId = "stage", lockType = TallenorLockType.IAP, storeProductId = TallenorStoreID.Contest }, null);
            iapItem.Work();
            Assert.True(iapItem.IsLocked);
        }

        [Fact]
        public void InGroupBTheSecondVideoReleasesTheSiblings()
        {
            Setup();
            World.Get<TallenorGlobalRecordModel>().CurGPType = GPType.Test_B;
            var row = m_Canvas.Child("Grid").Child("Row");
            var first = Item(row, "a", TallenorLockType.RV);
            var second = Item(row, "b", TallenorLockType.RV);
            var third = Item(row, "c", TallenorLockType.RV);

            // In group B, one completed video leaves the third sibling locked. The second
            // completed video unlocks it and records "c" as temporarily unlocked.
            first.Work();
            Videos.TestComplete(true);
            Assert.True(third.IsLocked);
            second.Work();
            Videos.TestComplete(true);
            Assert.False(third.IsLocked);
            Assert.True(World.Get<TallenorDressStateModel>().IsItemTempUnlocked("c"));
        }

        [Fact]
        public void GoldCounterShowsTheStoredGoldOnUpdate()
        {
            Setup();
            World.Get<GameGLDControl>().RoleProfileUnit.IncreaseMainRoleCurrency(1250, true, "test");
            World.Get<GoldUpdateSignal>().Dispatch(1250, true);
            // 500 + 1250 = 1750 is shown as "1,750", with a thousands separator.
            Assert.Equal("1,750", m_GoldText.text);
            EngineLoop.Step(0.05f);
            // GoldIcon is found as a sibling of the HUD under the canvas. After 0.05 its scale has
            // grown past 1.
            Assert.True(m_Hud.transform.parent.Find("GoldIcon").localScale.x > 1f);
        }
    }
}
