/*
 * Builds the ranking and name-edit popups as prefabs through World.Prefab, filling each
 * component's serialized fields by name with Set, then drives them through the map scene.
 * OpenRanking registers those prefabs and seeds the ranking state in the scene's before hook,
 * clicks the map's Ranking button and steps one frame, so the popup clone can be found when it
 * returns. The tests then advance engine time with EngineLoop.Run and check the main role's row,
 * the day gift, the name popup and how each popup closes.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class RankTests
    {
        /// <summary>
        /// The child takes the key as its name, so Click can later reach the button by path, as
        /// with "Panel/popup_close_rank".
        /// </summary>
        private static GameObject Button(GameObject parent, string key)
        {
            var button = parent.Child(key, typeof(Image));
            button.AddComponent<TallenorUINormalButton>();
            return button;
        }

        private static GameObject Label(GameObject parent, string name)
        {
            return parent.Child(name, typeof(Text));
        }

        /// <summary>
        /// The ranking popup: a scroll of 21 rows of 100, its close and name buttons, and the gift
        /// with its seven day markers; and the popup that names the main role.
        /// </summary>
        internal static void RankPrefabs()
        {
            World.Prefab("RankPopup", root =>
            {
                var panel = root.Child("Panel");
                // The scroll view shows 400 of the content's 2100 height, and 2100 is 21 rows
                // times the 100 cell height set on the grid below, so every row has a slot.
                var scroll = panel.Child("Scroll");
                ((RectTransform)scroll.transform).sizeDelta = new Vector2(600f, 400f);
                var content = scroll.Child("Content");
                ((RectTransform)content.transform).sizeDelta = new Vector2(600f, 2100f);
                var grid = content.AddComponent<GridLayoutGroup>();
                grid.cellSize = new Vector2(600f, 100f);
                for (var i = 0; i < 21; i++)
                {
                    // Rows are named Row1 to Row21; the test finds a shifted row by this name and
                    // reads its Rank label through the Text fields wired here.
                    var row = content.Child("Row" + (i + 1));
                    row.AddComponent<RankItemControl>()
                        .Set("m_RankText", Label(row, "Rank").GetComponent<Text>())
                        .Set("m_NameText", Label(row, "Name").GetComponent<Text>())
                        .Set("m_FansText", Label(row, "Fans").GetComponent<Text>());
                }
                var scrollRect = scroll.AddComponent<ScrollRect>();
                scrollRect.content = (RectTransform)content.transform;
                var gift = panel.Child("Gift");
                gift.AddComponent<RankGiftControl>().Set("m_GiftGo", gift.Child("Box")).Set("m_CoinText", Label(gift, "Coins").GetComponent<Text>());
                // Each day marker gets its own Image as m_Day and a Text child, which is where the
                // test reads a day's sprite name and its "Day N" label.
                for (var day = 1; day <= RankGiftData.DayCount; day++)
                {
                    var item = gift.Child("Day" + day);
                    Label(item, "Text");
                    item.AddComponent<RankDayItem>().Set("m_Day", item.AddComponent<Image>()).Set("m_DayIndex", day);
                }
                // Play on awake is off, so the particle system plays only when the popup starts
                // it, which the test expects for a rise in rank alone.
                var fireworks = panel.Child("Fireworks").AddComponent<ParticleSystem>().Set("m_PlayOnAwake", false);
                Button(panel, "rank_set_name");
                var close = Button(panel, "popup_close_rank");
                root.AddComponent<RankPopupControl>()
                    .Set("m_PopupKey", "RankPopup")
                    .Set("m_ScaleParent", panel)
                    .Set("startPos", panel.Child("Start"))
                    .Set("grid", content.transform)
                    .Set("mRankScroll", scrollRect)
                    .Set("rankUpEffect", fireworks)
                    .Set("closeCloseAnim", close.AddComponent<TallenorTweenScale>())
                    .Set("m_MaskButton", Button(root, "Mask").GetComponent<TallenorUINormalButton>());
            });
            World.Prefab("RoleNameSetPopupView", root =>
            {
                var panel = root.Child("Panel");
                Button(panel, "Save").GetComponent<TallenorUINormalButton>().Set("m_ButtonID", TallenorUIButtonID.Popup_Save);
                Button(panel, "popup_close_rankname");
                root.AddComponent<RoleNameSetPopupView>()
                    .Set("m_PopupKey", "RoleNameSet")
                    .Set("m_ScaleParent", panel)
                    .Set("m_TextName", panel.Child("Name", typeof(InputField)).GetComponent<InputField>());
            });
        }

        private static Transform Popup(string name)
        {
            // Unity names an instantiated object after its prefab with "(Clone)" appended; popups
            // are looked up among the children of the top popup's parent.
            return TallenorMainController.Instance.popManager.Top.Parent.transform.Find(name + "(Clone)");
        }

        private static void Click(Transform popup, string path)
        {
            popup.Find(path).GetComponent<TallenorUINormalButton>().OnPointerClick(null);
        }

        private static RankItemControl MainRow(Transform popup)
        {
            // Returns the first row flagged as the main role's, or null when there is none;
            // callers use the result without a null check.
            foreach (var row in popup.GetComponentsInChildren<RankItemControl>())
            {
                if (row.isMainData)
                {
                    return row;
                }
            }
            return null;
        }

        private static Transform OpenRanking(int fans, int change)
        {
            // The hook registers the prefabs and sets the fans, the rank change and a gift ready
            // for today before the scene starts, so the popup opened by the Ranking button reads
            // them.
            MapScene.Enter(before: () =>
            {
                RankPrefabs();
                var ranking = World.Get<GameGLDStateModel>().Ranking;
                ranking.Fans = fans;
                ranking.RankingChange = change;
                ranking.ShouldShowRanking = true;
                RankGiftData.Instance.SetTodayReady();
            });
            MapScene.Click("Canvas/UI/Ranking");
            EngineLoop.Step();
            return Popup("RankPopup");
        }

        /// <summary>
        /// Both cases end at rank 17, and the starting rank is the new rank plus the change: a
        /// change of 3 starts at 20, a change of -2 starts at 15.
        /// </summary>
        [Theory]
        [InlineData(3, 20)]
        [InlineData(-2, 15)]
        public void RankingPopupMovesTheRoleFromItsOldRankToItsNewOne(int change, int oldRank)
        {
            var popup = OpenRanking(500, change);
            var row = MainRow(popup);
            Assert.Equal(oldRank.ToString(), row.transform.Find("Rank").GetComponent<Text>().text);
            var before = row.transform.localPosition.y;
            // Four seconds let the row animation finish; the row's y then grows by the change
            // times the 100 cell height, so a change of 3 gives 300.
            EngineLoop.Run(4f);

            Assert.Equal("17", row.transform.Find("Rank").GetComponent<Text>().text);
            Assert.Equal(before + change * 100f, row.transform.localPosition.y, 1);
            // A row beside the role's new place is expected to be shifted by one: after a rise
            // Row17 reads 18, after a fall Row16 reads 15.
            var pushed = popup.Find("Panel/Scroll/Content/Row" + (change > 0 ? 17 : 16)).GetComponent<RankItemControl>();
            Assert.Equal(change > 0 ? "18" : "15", pushed.transform.Find("Rank").GetComponent<Text>().text);
            var gld = World.Get<GameGLDControl>();
            // Showing the ranking clears the ShouldShowRanking flag that OpenRanking set.
            Assert.False(gld.RoleProfileUnit.ShouldShowRanking);
            Assert.Equal(change > 0, popup.Find("Panel/Fireworks").GetComponent<ParticleSystem>().isPlaying);

            // Today's gift opens: day 1's coins, and the chain moves to day 2.
            Assert.Equal(GameGLDStateModel.NewGameGold + 20, gld.RoleProfileUnit.MainRoleCurrencyAmount);
            Assert.Equal(2, RankGiftData.Instance.DayIndex);
            Assert.Equal("day1", popup.Find("Panel/Gift/Day1").GetComponent<Image>().sprite.name);
            Assert.Equal("day2", popup.Find("Panel/Gift/Day2").GetComponent<Image>().sprite.name);
            Assert.Equal("Day 2", popup.Find("Panel/Gift/Day2/Text").GetComponent<Text>().text);
            // Touch input is expected to be enabled again once the animations have ended.
            Assert.True(TallenorMainController.Instance.TouchEnable);

            var closed = new List<string>();
            // Each popup close dispatches the popup's key, so after the close button and half a
            // second exactly one entry, the m_PopupKey "RankPopup", is expected.
            World.Get<TallenorPopupClosedSignal>().AddListener(closed.Add);
            Click(popup, "Panel/popup_close_rank");
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "RankPopup" }, closed);
            Assert.Equal(0, TallenorMainController.Instance.popManager.Count);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void NameEditSavesANewNicknameAndRefusesAnEmptyOne()
        {
            // A change of 0 keeps the role in place; two seconds let the popup finish opening
            // before the name is read.
            var popup = OpenRanking(500, 0);
            EngineLoop.Run(2f);
            var row = MainRow(popup);
            Assert.Equal("Star", row.transform.Find("Name").GetComponent<Text>().text);
            Click(popup, "Panel/rank_set_name");
            var namePopup = Popup("RoleNameSetPopupView");
            // One frame is stepped before the field is read, and the field is expected to hold the
            // current nickname by then.
            EngineLoop.Step();
            var field = namePopup.Find("Panel/Name").GetComponent<InputField>();
            Assert.Equal("Star", field.text);

            field.text = string.Empty;
            Click(namePopup, "Panel/Save");
            EngineLoop.Run(0.5f);
            // Unity's == treats a destroyed object as null, so this shows the popup is still alive
            // after an empty name is saved.
            Assert.True(namePopup != null);

            field.text = "Nova";
            Click(namePopup, "Panel/Save");
            EngineLoop.Run(0.5f);
            // After a valid name the popup is destroyed, and both the row label and the stored
            // profile show the new nickname.
            Assert.True(namePopup == null);
            Assert.Equal("Nova", row.transform.Find("Name").GetComponent<Text>().text);
            Assert.Equal("Nova", World.Get<GameGLDControl>().RoleProfileUnit.MainRoleProfile.NickName);
            Assert.Empty(EngineLoop.ErrorLog);
        }
    }
}
