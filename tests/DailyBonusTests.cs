/*
 * Checks the daily bonus popup on the map. PopupPrefab resets the bonus data singleton and
 * registers a popup prefab whose view is wired to a gift button, reward icon and text, progress
 * bar and level text. OpenGift shows that popup, seeds Unity's random generator and clicks the
 * gift, so the draw can be repeated; the dress-up tests use it too. The test claims a gold gift,
 * checks that the timer then locks the gift, and closes the popup so the guide can go on. It then
 * forces the timer to the next day and checks which dress the draw hands out.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class DailyBonusTests
    {
        /// <summary>
        /// The popup, for a world whose daily bonus data is built anew.
        /// </summary>
        internal static void PopupPrefab()
        {
            // Clearing the static _instance field makes DailyBonusData build itself again on next
            // access, so progress and the dress pool changed by an earlier test do not carry into
            // this one.
            typeof(DailyBonusData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            World.Prefab("DailyBonusPopup", root =>
            {
                // The gift button is kept as a GameObject because m_RewardItem takes the object
                // itself, while the other fields take components.
                var gift = root.Child("btnDailyGift", typeof(TallenorUINormalButton));
                root.AddComponent<DailyBonusPopupView>()
                    .Set("m_RewardItem", gift)
                    .Set("m_RewardIcon", root.Child("RewardIcon", typeof(Image)).GetComponent<Image>())
                    .Set("m_RewardText", root.Child("RewardText", typeof(Text)).GetComponent<Text>())
                    .Set("m_ProgressBar", root.Child("Bar", typeof(Image)).GetComponent<Image>())
                    .Set("m_ProgressText", root.Child("Level", typeof(Text)).GetComponent<Text>());
                // The close button is not wired into the view; the test reaches it by name through
                // Click.
                root.Child("btnClose", typeof(TallenorUINormalButton));
            });
        }

        private static void Click(Transform popup, string key)
        {
            // The pointer event passed here is null, while the dress-up tests pass an empty
            // PointerEventData.
            popup.Find(key).GetComponent<TallenorUINormalButton>().OnPointerClick(null);
        }

        /// <summary>
        /// Opens the popup from the map and its gift, drawn with the seed given (249 gives the
        /// dress urban_top_002).
        /// </summary>
        internal static void OpenGift(int seed)
        {
            TallenorMainController.ShowPopup("DailyBonusPopup");
            EngineLoop.Run(0.5f);
            // The view is searched for under the parent of the top popup entry rather than on the
            // entry itself.
            var popup = TallenorMainController.Instance.popManager.Top.Parent.GetComponentInChildren<DailyBonusPopupView>().transform;
            // The seed is set after the opening run and just before the click, so the draw that
            // follows starts from a known state.
            Random.InitState(seed);
            Click(popup, "btnDailyGift");
        }

        [Fact]
        public void DailyGiftGrantsGoldOrADressRaisesTheProgressAndTheGuideGoesOn()
        {
            // With guideOver false the guide keeps running, which lets the end of the test see the
            // dress guide circle; the before hook registers the popup and marks the map story
            // guide done.
            MapScene.Enter(guideOver: false, before: () =>
            {
                PopupPrefab();
                GuideData.SetGuideFinished(GuideKey.Map_Story);
            });
            var popups = TallenorMainController.Instance.popManager;
            var popup = popups.Top.Parent.GetComponentInChildren<DailyBonusPopupView>().transform;
            var profile = World.Get<GameGLDControl>().RoleProfileUnit;
            var timer = World.Get<GameGLDControl>().TimerUnit.GetTimerData(GameGLDTimerID.DailyGift);
            EngineLoop.Run(0.5f);
            Assert.True(popup.Find("btnDailyGift").gameObject.activeSelf);
            Assert.Equal("1", popup.Find("Level").GetComponent<Text>().text);

            // Seed 1 draws a gold gift of 30, so the balance goes 500 to 530, the reward text
            // reads "+30" and the level text goes from 1 to 2.
            Random.InitState(1);
            Click(popup, "btnDailyGift");
            EngineLoop.Run(1f);
            Assert.Equal(530, profile.MainRoleCurrencyAmount);
            Assert.Equal("+30", popup.Find("RewardText").GetComponent<Text>().text);
            Assert.Equal("2", popup.Find("Level").GetComponent<Text>().text);
            Assert.False(popup.Find("btnDailyGift").gameObject.activeSelf);
            // A running timer that has not reached its target is what keeps the gift button hidden
            // until the next day.
            Assert.True(timer.IsTiming && !timer.IsTargetReached);
            // A second click while the gift is locked pays nothing, so the balance is still 530.
            Click(popup, "btnDailyGift");
            Assert.Equal(530, profile.MainRoleCurrencyAmount);

            Click(popup, "btnClose");
            EngineLoop.Run(1f);
            Assert.Equal(0, popups.Count);
            // Closing the last popup hands control back to the guide, which moves on to the dress
            // step.
            Assert.True(MapScene.Find("Canvas/GuidePanel/CircleDress").gameObject.activeInHierarchy);

            // The next day the draw gives a dress item the player did not own, never one sold only
            // in the store.
            World.Get<GameGLDControl>().TimerUnit.ReachTargetNow(GameGLDTimerID.DailyGift, true);
            // dressPool is the live reward list; pool is a copy of its ids taken before the draw,
            // so the two can be compared afterwards.
            var dressPool = DailyBonusData.Instance.AllRewardItemDatas_Dress;
            var pool = dressPool.ConvertAll(item => item.itemData.id);
            Assert.DoesNotContain("divine_top_003", pool);
            OpenGift(0);
            // The granted dress is the one id in the copy that is gone from the live list, and the
            // count check shows exactly one was removed.
            var granted = pool.Find(id => !dressPool.Exists(item => item.itemData.id == id));
            Assert.Equal(pool.Count - 1, dressPool.Count);
            Assert.True(World.Get<TallenorDressStateModel>().IsItemPurchased(granted));
            // The balance staying at 530 shows this draw gave a dress, not gold, while progress
            // still rises from 2 to 3.
            Assert.Equal(530, profile.MainRoleCurrencyAmount);
            Assert.Equal(3, DailyBonusData.Instance.CurDailyProgress);
        }
    }
}
