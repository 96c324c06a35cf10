/*
 * Drives the map scene's first-run guide, each test entering the map with guideOver false so the
 * guide steps stay pending. Each test registers the prefabs the guide loads, advances the engine
 * loop by fixed seconds, and asserts on transforms, popups and guide data. The story test plays
 * the dialogue to its end. The chain test marks guide steps finished between re-entries of the
 * map, so each later step appears in turn. The contest test starts with a new makeup state already
 * set. Every test ends by asserting the engine's error log is empty.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class MapGuideTests
    {
        /// <summary>
        /// The phones of the story and the daily bonus popup, which closes under key "DailyBonus".
        /// </summary>
        private static void StoryPrefabs()
        {
            // One phone registers its clip under a name through AddClip; the other sets a default
            // clip whose name is set on the clip itself.
            World.Prefab("map_story_phone", root => root.AddComponent<Animation>().AddClip(new AnimationClip(1f), "phone_talk_01"));
            World.Prefab("map_story_phone_self", root => root.AddComponent<Animation>().clip = new AnimationClip(1f) { name = "selfie" });
            World.Prefab("DailyBonusPopup", root =>
            {
                root.AddComponent<TallenorGenericPopupBase>().Set("m_PopupKey", "DailyBonus");
                // The close button is a child named btnClose, which is the path the chain test
                // clicks to close this popup.
                root.Child("btnClose", typeof(TallenorUINormalButton));
            });
        }

        /// <summary>
        /// The dress chooser with items that hold no lock state.
        /// </summary>
        private static void ChooserPrefabs()
        {
            // The popup scales its Panel child. The item here has no State child, so these chooser
            // buttons carry no price or lock labels, unlike the chooser built in MapSceneTests.
            World.Prefab("map/ui_dressup_store_popup", root => root.AddComponent<GameMapUIStylingMultiScenePopup>().Set("m_ScaleParent", root.Child("Panel")));
            World.Prefab("map/ui_dressup_store_item", root =>
            {
                root.AddComponent<Image>();
                root.AddComponent<GameMapUIStylingMultiSceneButton>().Set("m_NewFlagGo", root.Child("New"));
            });
        }

        /// <summary>
        /// Returns a talk bubble's text only while its item is scaled past half size, so a hidden
        /// or shrinking bubble reads as null; for example, localScale.x 1 gives the text and 0
        /// gives null.
        /// </summary>
        private static string Bubble(string item)
        {
            var bubble = MapScene.Find("Canvas/Story/" + item);
            return bubble.localScale.x > 0.5f ? bubble.Find("Text").GetComponent<Text>().text : null;
        }

        [Fact]
        public void FirstRunStoryTellsItsLinesThenShowsTheUI()
        {
            // The story prefabs must be registered before entry, because the story loads its
            // phones and popup as the map opens.
            MapScene.Enter(guideOver: false, before: StoryPrefabs);
            var top = MapScene.Find("Canvas/UI/Top");
            // The top UI is held up at y 100 while the story runs, and it reaches 0 only after the
            // story has closed and 2.5 more seconds have passed.
            Assert.Equal(100f, top.localPosition.y);
            // Six seconds lets the story spawn its guide character and show the first guide line.
            EngineLoop.Run(6f);
            Assert.NotNull(MapScene.Find("StoryRoleParent/mapstory_guide"));
            Assert.Equal("Hi! Big news: the fashion contest starts today!", Bubble("GuideTalk"));

            // The lines alternate speakers, and i % 2 picks the bubble: index 0 and 2 are read
            // from RoleTalk, and index 1 from GuideTalk.
            var lines = new[] { "Really? I'd love to take part!", "Then get styled first: an outfit, a hairstyle and a makeup look.", "On it! See you at the contest!" };
            for (var i = 0; i < lines.Length; i++)
            {
                MapScene.Click("Canvas/Story/Next");
                EngineLoop.Run(3.5f);
                Assert.Equal(lines[i], Bubble(i % 2 == 0 ? "RoleTalk" : "GuideTalk"));
            }
            // After two seconds without a tap, the role bubble shows its tap hint before the
            // closing guide line.
            EngineLoop.Run(2f);
            Assert.True(MapScene.Find("Canvas/Story/RoleTalk/TapHint").gameObject.activeSelf);
            MapScene.Click("Canvas/Story/Next");
            EngineLoop.Run(3.5f);
            Assert.Equal("Good luck, star!", Bubble("GuideTalk"));

            // The final Next removes the guide character, clears the Map_Story guide flag and
            // hides the story root.
            MapScene.Click("Canvas/Story/Next");
            EngineLoop.Run(2f);
            Assert.Null(MapScene.Find("StoryRoleParent/mapstory_guide"));
            Assert.False(GuideData.GetGuideEnable(GuideKey.Map_Story));
            Assert.False(MapScene.Find("Canvas/Story").gameObject.activeSelf);
            EngineLoop.Run(2.5f);
            Assert.Equal(0f, top.localPosition.y);
            // With the story gone, the daily bonus popup is the one on top of the pop manager.
            Assert.Equal("DailyBonusPopup", TallenorMainController.Instance.popManager.Top.Path);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void GuideChainLeadsFromTheDailyBonusToDressContestAndStylist()
        {
            MapScene.Enter(guideOver: false, before: () =>
            {
                StoryPrefabs();
                ChooserPrefabs();
                // Finishing Map_Story before entry skips the dialogue, so the daily bonus popup is
                // already on top and the contest door is still hidden.
                GuideData.SetGuideFinished(GuideKey.Map_Story);
            });
            var popups = TallenorMainController.Instance.popManager;
            Assert.Equal("DailyBonusPopup", popups.Top.Path);
            Assert.False(MapScene.Find("ContestDoor").gameObject.activeSelf);

            // The daily bonus restarts its timer, then closes: the dress guide circles the role.
            var gld = World.Get<GameGLDControl>();
            gld.TimerUnit.StartTimer(GameGLDTimerID.DailyGift, true);
            // The close button lives under the popup's instantiated clone, inside the pop
            // manager's parent, and it is clicked with a null event.
            popups.Top.Parent.transform.Find("DailyBonusPopup(Clone)/btnClose").GetComponent<TallenorUINormalButton>().OnPointerClick(null);
            EngineLoop.Run(1f);
            Assert.Equal(0, popups.Count);
            Assert.True(MapScene.Find("Canvas/GuidePanel/CircleDress").gameObject.activeInHierarchy);
            Assert.NotNull(MapScene.Find("Canvas/GuidePanel/GuideManager"));

            // A tap on the role brings it to the front, where only the dress-up panel has a hand.
            MapScene.TapWorld(new Vector3(0f, 0.9f, 0f));
            EngineLoop.Run(1.5f);
            // While the guide runs, the Store button is disabled, and the makeup panel's message
            // is dimmed to half grey.
            Assert.False(MapScene.Find<TallenorUINormalButton>("Canvas/UI/Store").enabled);
            Assert.NotNull(MapScene.Find("Canvas/UI/Panel_Dressup/GuideManager"));
            Assert.Null(MapScene.Find("Canvas/UI/Panel_Makeup/GuideManager"));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), MapScene.Find<Text>("Canvas/UI/Panel_Makeup/Message").color);

            // In the dress chooser only the party theme has a hand; the others are dimmed.
            MapScene.Click("Canvas/UI/Panel_Dressup/Icon");
            // The map logs the picked activity as an error.
            EngineLoop.ErrorLog.Clear();
            // GetComponentsInChildren returns the buttons in hierarchy order, so buttons[0] is the
            // first item under the popup.
            var buttons = popups.Top.Parent.GetComponentsInChildren<GameMapUIStylingMultiSceneButton>();
            Assert.NotNull(buttons[0].transform.Find("GuideManager"));
            Assert.False(buttons[1].enabled);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), buttons[1].MainImage.color);
            // Closing every modal empties the popup stack before the map is entered again.
            popups.CloseAllModals();

            // Back from dressing up, the contest guide points at the door.
            GuideData.SetGuideFinished(GuideKey.Map_Dressup);
            // Re-entering the map with Map_Dressup done restarts its flow, and five seconds covers
            // the intro flight and the appearance of the contest step.
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            EngineLoop.Run(5f);
            Assert.True(MapScene.Find("ContestDoor").gameObject.activeSelf);
            Assert.True(MapScene.Find("Canvas/GuidePanel/CircleContest").gameObject.activeInHierarchy);
            Assert.NotNull(MapScene.Find("Canvas/GuidePanel/GuideManager"));

            // After the contest the stylist guide ends the guide and schedules the notifications.
            GuideData.SetGuideFinished(GuideKey.Map_Contest);
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            EngineLoop.Run(6f);
            Assert.True(GuideData.IsGuideOver);
            // The stylist panel still gets a hand after the guide reports itself over.
            Assert.NotNull(MapScene.Find("Canvas/UI/Panel_Stylist/GuideManager"));
            Assert.NotEmpty(World.Get<LocalNotificationService>().Scheduled);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void ContestGuideAfterTheHeartsFlyShowsTheDoor()
        {
            // The setup finishes the story, starts the daily gift timer and sets Makeup as a new
            // styling state (the true flag), so the map opens with one heart to fly.
            MapScene.Enter(guideOver: false, before: () =>
            {
                GuideData.SetGuideFinished(GuideKey.Map_Story);
                var gld = World.Get<GameGLDControl>();
                gld.TimerUnit.StartTimer(GameGLDTimerID.DailyGift, true);
                gld.StateUnit.UpdateStylingState(GameGLDStylingStateType.Makeup, string.Empty, true);
            });
            // The new heart flies, the role goes back and the contest guide circles the door.
            EngineLoop.Run(4f);
            Assert.True(MapScene.Find("Canvas/GuidePanel/CircleContest").gameObject.activeInHierarchy);
            Assert.True(MapScene.Find("ContestDoor").gameObject.activeSelf);
            // The tap lands on the door collider: the door sits at x 1.2 and the collider is
            // raised by 1, so the box centre is at (1.2, 1, 0).
            MapScene.TapWorld(new Vector3(1.2f, 1f, 0f));
            // 2.2 seconds covers the door opening and the role turning before the scene switches
            // to Contest.
            EngineLoop.Run(2.2f);
            Assert.Equal(TallenorSceneID.Contest, World.Get<GameGlobalData>().CurSceneID);
            Assert.Empty(EngineLoop.ErrorLog);
        }
    }
}
