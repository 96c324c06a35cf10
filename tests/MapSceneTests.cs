/*
 * Checks the map scene's behaviour once the guide is over. Each test enters through
 * MapScene.Enter, then drives the engine with clicks, world taps, simulated touches, keys and
 * timed runs. State the map reads on load, such as styling states, timers, purchases and ranking,
 * is set in the before hook so it is in place when the scene loads. Most tests end by asserting
 * the engine's error log is empty; where the map logs the picked activity as an error, the log is
 * cleared first.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class MapSceneTests
    {
        private static GameGLDStateUnit StateUnit
        {
            get { return World.Get<GameGLDControl>().StateUnit; }
        }

        private static IModalityManager Popups
        {
            get { return TallenorMainController.Instance.popManager; }
        }

        private static void Frame(params Touch[] touches)
        {
            // The touches passed in hold for the next step, and calling Frame with none releases
            // every finger.
            Input.SetTouches(touches);
            EngineLoop.Step();
        }

        private static bool PanelShown(GameGLDStylingSceneType sceneType)
        {
            // A panel counts as shown when its Icon is active.
            return MapScene.Find("Canvas/UI/Panel_" + sceneType + "/Icon").gameObject.activeSelf;
        }

        [Fact]
        public void IntroFlightEndsInPlay()
        {
            // Without the flight, the role stands in pose_03 under RoleParent and touch stays off
            // until the 4.2-second run has finished.
            MapScene.Enter(flight: false);
            Assert.False(TallenorMainController.Instance.TouchEnable);
            var role = World.Get<TallenorRoleControl>().CurRole;
            Assert.Equal("pose_03", role.Animation.CurrAnimData.AnimName);
            Assert.Same(MapScene.Find("RoleParent"), role.transform.parent);

            EngineLoop.Run(4.2f);
            var rig = MapScene.Find("CameraRig");
            Assert.True(Vector3.Distance(new Vector3(0f, 1.41f, 3.57f), rig.position) < 0.05f);
            Assert.True(TallenorMainController.Instance.TouchEnable);
            Assert.True(MapScene.Find<Animation>("ContestDoor").isPlaying);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void TapOnTheRoleBringsItToTheFrontAndCloseSendsItBack()
        {
            MapScene.Enter();
            MapScene.TapWorld(new Vector3(0f, 0.9f, 0f));
            EngineLoop.Run(1.5f);
            // RoleParent is on layer 9 while the role is in front and back on 0 after close.
            Assert.Equal(9, MapScene.Find("RoleParent").gameObject.layer);
            Assert.True(MapScene.Find("BgMask").gameObject.activeSelf);
            // The alpha is compared to two decimal places.
            Assert.Equal(0.75f, MapScene.Find<MeshRenderer>("BgMask").material.color.a, 2);
            foreach (var sceneType in MapScene.Panels)
            {
                Assert.True(PanelShown(sceneType));
            }
            Assert.True(MapScene.Find("Canvas/UI/StylingClose").gameObject.activeSelf);

            MapScene.Click("Canvas/UI/StylingClose");
            EngineLoop.Run(1.5f);
            Assert.False(PanelShown(GameGLDStylingSceneType.Dressup));
            Assert.Equal(0, MapScene.Find("RoleParent").gameObject.layer);
            Assert.False(MapScene.Find("BgMask").gameObject.activeSelf);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void DragTurnsTheCameraAndReleaseSpringsBack()
        {
            MapScene.Enter();
            var rig = MapScene.Find("CameraRig");
            var normal = rig.position;
            // The finger goes down at (400, 300), then twelve moves of 20 pixels carry it to x
            // 640, a 240-pixel drag that must shift the rig more than 0.5 on x.
            Frame(World.Finger(0, 400, 300));
            for (var x = 420; x <= 640; x += 20)
            {
                Frame(World.Finger(0, x, 300));
            }
            Assert.True(rig.position.x - normal.x > 0.5f);
            // An empty frame lifts the finger, and five seconds lets the rig spring back to within
            // 0.01 of where it started.
            Frame();
            EngineLoop.Run(5f);
            Assert.True(Vector3.Distance(normal, rig.position) < 0.01f);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void TapOnTheDoorEntersTheContest()
        {
            MapScene.Enter();
            var role = World.Get<TallenorRoleControl>().CurRole;
            MapScene.TapWorld(new Vector3(1.2f, 1f, 0f));
            // One step after the tap, the role already plays turn_back01, touch is off and the
            // enter effect sits under the door.
            EngineLoop.Step();
            Assert.Equal("turn_back01", role.Animation.CurrAnimData.AnimName);
            Assert.False(TallenorMainController.Instance.TouchEnable);
            Assert.NotNull(MapScene.Find("ContestDoor/map_entereffect"));
            EngineLoop.Run(2.2f);
            Assert.Equal(TallenorSceneID.Contest, World.Get<GameGlobalData>().CurSceneID);
            Assert.False(role.gameObject.activeSelf);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void PanelsShowEachScenesAvailability()
        {
            MapScene.Enter(before: () =>
            {
                // Makeup and Dressup are styled with their new-change flags cleared; Hair is never
                // styled and must show grey and locked.
                StateUnit.UpdateStylingState(GameGLDStylingStateType.Makeup);
                StateUnit.UpdateStylingState(GameGLDStylingStateType.Dressup);
                StateUnit.ClearStylingStateNewChangeFlag(GameGLDStylingStateType.Makeup);
                StateUnit.ClearStylingStateNewChangeFlag(GameGLDStylingStateType.Dressup);
            });
            // Dispatching true on the move signal brings the role to the front without any tap.
            World.Get<GameMapRoleMoveToFrontOrBackSignal>().Dispatch(true);
            EngineLoop.Run(1.5f);
            Assert.Equal(Color.white, MapScene.Find<Image>("Canvas/UI/Panel_Makeup/Title").color);
            Assert.False(MapScene.Find("Canvas/UI/Panel_Makeup/Lock").gameObject.activeSelf);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), MapScene.Find<Image>("Canvas/UI/Panel_Hair/Title").color);
            Assert.True(MapScene.Find("Canvas/UI/Panel_Hair/Lock").gameObject.activeSelf);
            Assert.True(MapScene.Find("Canvas/UI/Panel_Stylist/Highlight").gameObject.activeSelf);
            Assert.False(MapScene.Find("Canvas/UI/Panel_Stylist/Message").gameObject.activeSelf);
            Assert.False(MapScene.Find("Canvas/UI/Panel_Dressup/Highlight").gameObject.activeSelf);

            // The stylist alone keeps watching: its timer locks it again.
            World.Get<GameGLDControl>().TimerUnit.StartTimer(GameGLDTimerID.PersonalStylist, true);
            // One step is enough for the stylist panel to react to its timer.
            EngineLoop.Step();
            Assert.True(MapScene.Find("Canvas/UI/Panel_Stylist/Lock").gameObject.activeSelf);
            Assert.True(MapScene.Find("Canvas/UI/Panel_Stylist/Message").gameObject.activeSelf);
            Assert.False(MapScene.Find("Canvas/UI/Panel_Stylist/Highlight").gameObject.activeSelf);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Theory]
        [InlineData(GameGLDStylingSceneType.Makeup, TallenorSceneID.Makeup)]
        public void PanelEntersItsScene(GameGLDStylingSceneType sceneType, TallenorSceneID sceneId)
        {
            MapScene.Enter();
            World.Get<GameMapRoleMoveToFrontOrBackSignal>().Dispatch(true);
            EngineLoop.Run(1.5f);
            MapScene.Click("Canvas/UI/Panel_" + sceneType + "/Icon");
            EngineLoop.Step();
            Assert.Equal(sceneId, World.Get<GameGlobalData>().CurSceneID);
        }

        /// <summary>
        /// The chooser popup and its item: a button with its lock state and its NEW flag.
        /// </summary>
        private static void ChooserPrefabs()
        {
            // Unlike the guide tests' chooser, each item here has a State child with Price and
            // Lock labels, which the test reads to tell items that show a price from those that do
            // not.
            World.Prefab("map/ui_dressup_store_popup", root => root.AddComponent<GameMapUIStylingMultiScenePopup>().Set("m_ScaleParent", root.Child("Panel")));
            World.Prefab("map/ui_dressup_store_item", root =>
            {
                root.AddComponent<Image>();
                root.AddComponent<GameMapUIStylingMultiSceneButton>().Set("m_NewFlagGo", root.Child("New"));
                var state = root.Child("State");
                state.AddComponent<GameButtonStateControl>()
                    .Set("PriceLabel", state.Child("Price"))
                    .Set("LockLabel", state.Child("Lock"))
                    .Set("m_GoldTrans", state.transform);
            });
        }

        [Fact]
        public void DressChooserOffersTheSixScenesAndEntersThePick()
        {
            MapScene.Enter(before: () =>
            {
                ChooserPrefabs();
                DailyBonusTests.PopupPrefab();
                ((BillingService)World.Get<IBillingService>()).TestSetPurchased("DivineDU");
            });
            DailyBonusTests.OpenGift(249);
            Popups.CloseAllModals();
            World.Get<GameMapRoleMoveToFrontOrBackSignal>().Dispatch(true);
            EngineLoop.Run(1.5f);
            MapScene.Click("Canvas/UI/Panel_Dressup/Icon");
            // The map logs the picked activity as an error.
            EngineLoop.ErrorLog.Clear();
            var buttons = Popups.Top.Parent.GetComponentsInChildren<GameMapUIStylingMultiSceneButton>();
            // The chooser shows six buttons. buttons[2] is checked for its local position (275,
            // 129), its sprite and its NEW flag, and it is the one clicked.
            Assert.Equal(6, buttons.Length);
            var urban = buttons[2];
            Assert.Equal(new Vector3(275, 129, 0), urban.transform.localPosition);
            Assert.Equal("urban_girlz", urban.MainImage.sprite.name);
            Assert.True(urban.transform.Find("New").gameObject.activeSelf);
            Assert.False(buttons[0].transform.Find("New").gameObject.activeSelf);
            // Of the buttons checked, only buttons[3] shows a price; buttons[0] and buttons[5] do
            // not.
            Assert.True(buttons[3].transform.Find("State/Price").gameObject.activeSelf);
            Assert.False(buttons[0].transform.Find("State/Price").gameObject.activeSelf);
            Assert.False(buttons[5].transform.Find("State/Price").gameObject.activeSelf);

            urban.OnPointerClick(null);
            // 0.7 seconds covers the popup closing and the scene switch, after which the entered
            // scene no longer counts as a new reward.
            EngineLoop.Run(0.7f);
            Assert.Equal(0, Popups.Count);
            Assert.Equal(TallenorSceneID.DressupUrban, World.Get<GameGlobalData>().CurSceneID);
            Assert.False(StateUnit.IsNewRewardDressScene(TallenorSceneID.DressupUrban));
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Theory]
        [InlineData(2, "Bonus 20%", false)]
        [InlineData(3, "Bonus 40%", true)]
        public void NewStylingStatesFlyTheirHeartsToTheBar(int states, string bonus, bool highlight)
        {
            var types = new[] { GameGLDStylingStateType.Makeup, GameGLDStylingStateType.HairStyle, GameGLDStylingStateType.Dressup };
            MapScene.Enter(before: () =>
            {
                for (var i = 0; i < states; i++)
                {
                    // The true third argument is what makes each state new, so its heart flies;
                    // the restyle at the end omits it and sets no new change.
                    StateUnit.UpdateStylingState(types[i], string.Empty, true);
                }
            });
            // Three seconds covers the heart flights to the bar.
            EngineLoop.Run(3f);
            Assert.Equal(states.ToString(), MapScene.Find<Text>("Canvas/UI/HeartBarBonus/HeartText").text);
            Assert.Equal(bonus, MapScene.Find<Text>("Canvas/UI/HeartBarBonus/StateText").text);
            Assert.Equal("Bonus 10%", MapScene.Find<Text>("Canvas/UI/Panel_Makeup/Icon/Heart/Text").text);
            Assert.False(StateUnit.HasNewChangedStylingState);
            Assert.True(MapScene.Find<TallenorTweenScale>("ContestDoor/Breathe").enabled);
            Assert.Equal(highlight, MapScene.Find("ContestDoor/Highlight").gameObject.activeSelf);
            // At three hearts the role goes back by itself.
            Assert.Equal(highlight ? 0 : 9, MapScene.Find("RoleParent").gameObject.layer);
            // A state styled again has no new heart to fly.
            StateUnit.UpdateStylingState(GameGLDStylingStateType.Makeup);
            Assert.False(StateUnit.HasNewChangedStylingState);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void MapButtonsOpenStoreAndDailyBonusAndToggleTheRole()
        {
            MapScene.Enter(before: () =>
            {
                World.Prefab("DailyBonusPopup");
                World.Prefab("MainStorePopup", root =>
                {
                    root.AddComponent<TallenorMainStorePopup>();
                    root.Child("FullVersion", typeof(TallenorUINormalButton));
                });
            });
            MapScene.Click("Canvas/UI/Store");
            EngineLoop.Run(0.5f);
            // The store is found as its clone under the pop manager's parent.
            var store = Popups.Top.Parent.transform.Find("MainStorePopup(Clone)");
            Assert.NotNull(store);
            store.Find("FullVersion").GetComponent<TallenorUINormalButton>().OnPointerClick(null);
            EngineLoop.Run(0.5f);
            // Clicking FullVersion does not complete the purchase, and the store remains the only
            // popup.
            Assert.False(World.Get<TallenorStoreControl>().IsPurchased(TallenorStoreID.FullVersion));
            Assert.Equal(1, Popups.Count);
            Popups.CloseAllModals();

            MapScene.Click("Canvas/UI/DailyBonus");
            Assert.Equal("DailyBonusPopup", Popups.Top.Path);
            Popups.CloseAllModals();

            // HeartBar toggles the role: the first click brings it forward and shows the panels,
            // and the second sends it back.
            MapScene.Click("Canvas/UI/HeartBar");
            EngineLoop.Run(1.5f);
            Assert.True(PanelShown(GameGLDStylingSceneType.Hair));
            MapScene.Click("Canvas/UI/HeartBar");
            EngineLoop.Run(1.5f);
            Assert.False(PanelShown(GameGLDStylingSceneType.Hair));
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void DailyBonusButtonShowsItsBodyWhileTheGiftIsDue()
        {
            MapScene.Enter();
            var body = MapScene.Find("Canvas/UI/DailyBonus/Body").gameObject;
            Assert.True(body.activeSelf);
            // Starting the DailyGift timer hides the body on the very next step.
            World.Get<GameGLDControl>().TimerUnit.StartTimer(GameGLDTimerID.DailyGift, true);
            EngineLoop.Step();
            Assert.False(body.activeSelf);
        }

        [Theory]
        [InlineData(0, "20/21", "same")]
        [InlineData(3, "20/21", "up")]
        [InlineData(-2, "20/21", "down")]
        public void RankButtonShowsTheRankAndItsChange(int change, string text, string icon)
        {
            // The ranking change is set before entry so the rank button reads it on load; no
            // flight is run because no timing is needed.
            MapScene.Enter(flight: false, before: () => World.Get<GameGLDStateModel>().Ranking.RankingChange = change);
            Assert.Equal(text, MapScene.Find<Text>("Canvas/UI/Rank/RankText").text);
            Assert.Equal(icon, MapScene.Find<Image>("Canvas/UI/Rank/Indicator").sprite.name);
        }

        [Fact]
        public void RoleGetsItsAvatarAndCyclesPosesAndIdles()
        {
            var played = new List<string>();
            MapScene.Enter(flight: false);
            var role = World.Get<TallenorRoleControl>().CurRole;
            // Every animation the role plays from here on is recorded in order.
            role.Animation.m_OnPlayAnimation = data => played.Add(data.AnimName);
            var avatar = MapScene.Find<RawImage>("Canvas/UI/Avatar").texture;
            // The avatar texture is 256 pixels wide. Once the map is left for Makeup, it compares
            // equal to null, as a destroyed Unity object does, and the role moves under
            // RoleHolder.
            Assert.Equal(256, avatar.width);
            Assert.Equal("map_animator", role.Animation.animator.runtimeAnimatorController.name);
            Assert.NotNull(MapScene.Find("RoleParent").GetComponent<CapsuleCollider>());

            EngineLoop.Run(8f);
            var poses = new[] { "basic_pose02", "love_pose01", "love_pose02", "movies_pose01" };
            Assert.Contains(played[0], poses);
            // idles counts the entries between the first pose and the next one. For example,
            // [love_pose01, standby_a, standby_b, basic_pose02] gives FindIndex 3 and so idles 2.
            // If no second pose is found, FindIndex gives -1, which makes idles -2 and fails the
            // range check.
            var idles = played.FindIndex(1, name => System.Array.IndexOf(poses, name) >= 0) - 1;
            Assert.InRange(idles, 2, 4);
            Assert.All(played.GetRange(1, idles), name => Assert.StartsWith("standby", name));

            TallenorMainController.EnterScene(TallenorSceneID.Makeup);
            EngineLoop.Step();
            Assert.True(avatar == null);
            Assert.Equal("RoleHolder", role.transform.parent.name);
        }

        [Fact]
        public void IdleShowsATapHintAfterASecondAndAgainAfterFive()
        {
            MapScene.Enter();
            // The idle GuideManager starts empty. Its hand appears after 1.2 seconds, hides 2.5
            // seconds later and returns within five more.
            Assert.Equal(0, MapScene.Find("IdleCamera/GuideManager").childCount);
            EngineLoop.Run(1.2f);
            var hand = MapScene.Find("IdleCamera/GuideManager").GetChild(0);
            Assert.True(hand.gameObject.activeSelf);
            // The expected position converts the prompt point (0, 1, 0) from the main camera to
            // the idle camera.
            var expected = TallenorRay.ConvertCameraPos(new Vector3(0f, 1f, 0f), Camera.main, MapScene.Find<Camera>("IdleCamera"));
            Assert.True(Vector3.Distance(expected, hand.position) < 0.01f);
            EngineLoop.Run(2.5f);
            Assert.False(hand.gameObject.activeSelf);
            EngineLoop.Run(5f);
            Assert.True(hand.gameObject.activeSelf);

            // Leaving idle (the role to the front) hides it.
            MapScene.TapWorld(new Vector3(0f, 0.9f, 0f));
            // The tap hides the hand at once, and it stays hidden for six seconds while the role
            // is in front.
            Assert.False(hand.gameObject.activeSelf);
            EngineLoop.Run(6f);
            Assert.False(hand.gameObject.activeSelf);
        }

        [Fact]
        public void VipResultReminderShowsOnceWhenTheResultIsDue()
        {
            var asides = new List<AsideType>();
            MapScene.Enter(before: () =>
            {
                var timers = World.Get<GameGLDControl>().TimerUnit;
                // The VIP result timer is started and reached before entry, so the reminder is due
                // on load, and the listener records every aside that is shown.
                timers.StartTimer(GameGLDTimerID.ContestStageVIPResult, true);
                timers.ReachTargetNow(GameGLDTimerID.ContestStageVIPResult, true);
                World.Get<AsideShowSignal>().AddListener(type => asides.Add(type));
                AsideTests.Prefab();
            });
            EngineLoop.Run(1f);
            // Exactly one Map_VIP_Result aside is expected, and the global flag must record that
            // it was shown.
            Assert.Equal(new[] { AsideType.Map_VIP_Result }, asides);
            Assert.True(World.Get<GameGlobalData>().isShowedMapVIPAside);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void DebugKeysOpenTheNetworkPopups()
        {
            MapScene.Enter(before: () =>
            {
                World.Prefab("NoSocialServicePopup");
                World.Prefab("NoConnectionPopup");
            });
            // Each key is held for one step and then released: A opens NoSocialServicePopup and B
            // opens NoConnectionPopup.
            Input.SetKey(KeyCode.A, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.A, false);
            Assert.Equal("NoSocialServicePopup", Popups.Top.Path);
            Input.SetKey(KeyCode.B, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.B, false);
            Assert.Equal("NoConnectionPopup", Popups.Top.Path);
        }
    }
}
