/*
 * Tests the dress-up scenes by building them in code instead of loading them. RegisterScene
 * registers the tab and item button prefabs, the effect prefabs and the scene lock popup, plus a
 * builder that lays out the gold HUD, two scroll grids, the manager object, a camera rig with
 * follow and two touch colliders. Enter starts the world, sets the player group, registers the
 * scene, hooks the role's animation callback into m_Played, enters the scene and runs one second.
 * The grids reach the test's fields through out parameters in the builder, so they are set only
 * once a scene has been built. Tests then tap buttons in the grids by name and read back the
 * role's outfit, dress state, gold and styling state.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class DressupTests
    {
        /// <summary>
        /// Filled by the scene builder through Scroll's out parameter; null until a registered
        /// scene has been entered.
        /// </summary>
        private GameObject m_CategoryGrid;
        internal GameObject m_ItemGrid;
        private Transform m_CameraRig;
        /// <summary>
        /// Names of every animation the role plays, in order, recorded by the hook that Enter
        /// installs; tests that care about later animations clear it first.
        /// </summary>
        private readonly List<string> m_Played = new List<string>();

        /// <summary>
        /// Read again on each access, so the test always works on whatever role is current.
        /// </summary>
        private static TallenorRoleEntity Role
        {
            get { return World.Get<TallenorRoleControl>().CurRole; }
        }

        private static TallenorDressStateModel DressState
        {
            get { return World.Get<TallenorDressStateModel>(); }
        }

        private static GameGLDStylingStateData Styling
        {
            get { return World.Get<GameGLDStateModel>().StylingState; }
        }

        /// <summary>
        /// Gives a button a State child with a price label holding a Text, a lock label and a free
        /// label, driven by a GameButtonStateControl; the price object is fetched with Find because
        /// Child returns the Text object under it.
        /// </summary>
        private static void LockControl(GameObject button)
        {
            var control = button.Child("State");
            control.Child("Price").Child("Text", typeof(Text));
            control.AddComponent<GameButtonStateControl>()
                .Set("PriceLabel", control.transform.Find("Price").gameObject)
                .Set("LockLabel", control.Child("Lock"))
                .Set("GetFreeLabel", control.Child("Free"))
                .Set("m_GoldTrans", control.transform);
        }

        /// <summary>
        /// Builds a ScrollRect with a GridLayoutGroup child and returns the scroll control; the
        /// grid comes out separately so tests can find the buttons spawned into it.
        /// </summary>
        private static TallenorScrollControl Scroll(GameObject canvas, string name, out GameObject grid)
        {
            var scroll = canvas.Child(name, typeof(ScrollRect));
            grid = scroll.Child("Grid", typeof(GridLayoutGroup));
            // Without this content link the ScrollRect would have nothing to scroll.
            scroll.GetComponent<ScrollRect>().content = grid.GetComponent<RectTransform>();
            return scroll.AddComponent<TallenorScrollControl>()
                .Set("m_ScrollRect", scroll.GetComponent<ScrollRect>())
                .Set("m_GridGroup", grid.GetComponent<GridLayoutGroup>());
        }

        /// <summary>
        /// Registers the dress-up scene (manager and UI on one object, the camera rig, the tabs and
        /// item grids, the role's touch collider on the left of the screen, and what the build adds to
        /// the canvas) and the prefabs it loads.
        /// </summary>
        private void RegisterScene(TallenorSceneID scene, System.Action<GameObject> build = null)
        {
            World.Prefab("prefabs/Dressup_Category", p =>
            {
                p.AddComponent<TallenorDressupCategoryButton>()
                    .Set("m_CategoryIcon", p.Child("Icon", typeof(Image)).GetComponent<Image>())
                    .Set("m_CategoryBG", p.Child("BG", typeof(Image)).GetComponent<Image>());
                LockControl(p);
            });
            World.Prefab("prefabs/Dressup_Item", p =>
            {
                p.AddComponent<TallenorDressupItemButton>()
                    .Set("m_Icon", p.Child("Icon", typeof(Image)).GetComponent<Image>())
                    .Set("m_Select", p.Child("Select", typeof(Image)).GetComponent<Image>())
                    .Set("m_NewFlagGo", p.Child("New"));
                LockControl(p);
            });
            // Each effect is registered as an empty prefab; the dress test expects Particle_suit
            // to show up under the worn dress's renderer.
            foreach (var effect in new[] { "Particle_suit", "Particle_top", "particle_bottom", "Particle_shoes", "Particle_accessories", "particle_getfree" })
            {
                World.Prefab(effect);
            }
            // Locked scenes such as the divine theme need this popup to be registered.
            World.SceneLockPopup();
            // The builder runs each time the scene is loaded, so the grid and camera fields always
            // point at the latest build.
            SceneManager.RegisterScene(scene.ToString(), () =>
            {
                var canvas = World.Canvas();
                canvas.Child("GoldHud").AddComponent<GameGoldPlayControl>()
                    .Set("m_GoldText", canvas.Child("GoldText", typeof(Text)).GetComponent<Text>())
                    .Set("m_GoldIcon", canvas.Child("GoldIcon").transform);
                var categories = Scroll(canvas, "Categories", out m_CategoryGrid);
                var items = Scroll(canvas, "Items", out m_ItemGrid);
                var manager = new GameObject("Dressup");
                manager.AddComponent<GameDressupSceneManage>();
                manager.AddComponent<TallenorDressupUIControl>().Set("m_CategoryScroll", categories).Set("m_ItemScroll", items);

                // The camera is tagged MainCamera so Camera.main resolves to it, and it sits under
                // the rig that the follow and map camera components move.
                m_CameraRig = new GameObject("CameraRig").transform;
                var camera = new GameObject("Camera", typeof(Camera));
                camera.tag = "MainCamera";
                camera.transform.SetParent(m_CameraRig, false);
                var follow = m_CameraRig.gameObject.AddComponent<TallenorSceneObjectFollow>();
                var target = new GameObject("RolePos").transform;
                var cameraControl = m_CameraRig.gameObject.AddComponent<GameMapCameraControl>()
                    .Set("m_CameraFollow", follow).Set("m_FollowTarget", target).Set("m_NormalPos", new Vector3(0f, 1f, 3f));
                // The role collider sits left of centre and the taller UI collider right of it, so
                // the camera controller can tell a drag on the role from one elsewhere; the drag
                // test relies on this split.
                var roleCollider = canvas.Child("RoleArea", typeof(BoxCollider));
                roleCollider.transform.localPosition = new Vector3(-300f, 0f, 0f);
                roleCollider.GetComponent<BoxCollider>().size = new Vector3(200f, 600f, 10f);
                var uiCollider = canvas.Child("UIArea", typeof(BoxCollider));
                uiCollider.transform.localPosition = new Vector3(400f, 0f, 0f);
                uiCollider.GetComponent<BoxCollider>().size = new Vector3(200f, 768f, 10f);
                // The camera controller sits on a Camera child of the manager; the field name
                // m_RorateCollider is used as it stands.
                manager.Child("Camera").AddComponent<GameDressupCameraController>()
                    .Set("m_CameraControl", cameraControl)
                    .Set("m_RorateCollider", roleCollider.GetComponent<BoxCollider>())
                    .Set("m_UICollider", uiCollider.GetComponent<BoxCollider>());
                // The extra build step runs last, so it sees a complete canvas.
                build?.Invoke(canvas);
            });
        }

        internal void Enter(TallenorSceneID scene, GPType group = GPType.Normal, System.Action<GameObject> build = null)
        {
            World.Start();
            // The group is set before the scene is registered and entered; group Test_B is what
            // puts a tab behind a video in the locked tab test.
            World.Get<TallenorGlobalRecordModel>().CurGPType = group;
            RegisterScene(scene, build);
            // The hook is set before entering, so animations played on entry are already recorded.
            Role.Animation.m_OnPlayAnimation = data => m_Played.Add(data.AnimName);
            TallenorMainController.EnterScene(scene);
            EngineLoop.Run(1f);
        }

        private string[] Shown(GameObject grid)
        {
            // Buttons come out in hierarchy order, and their names are the tab or item ids, which
            // is what the asserts compare against.
            return grid.GetComponentsInChildren<TallenorUINormalButton>().Select(button => button.name).ToArray();
        }

        private static void Tap(GameObject grid, string name)
        {
            // An empty PointerEventData with no event system is enough for the click handlers
            // these tests use.
            grid.transform.Find(name).GetComponent<TallenorUINormalButton>().OnPointerClick(new PointerEventData(null));
        }

        private bool Marked(string itemId)
        {
            // An item counts as marked when its Select image child is active.
            return m_ItemGrid.transform.Find(itemId + "/Select").gameObject.activeSelf;
        }

        [Fact]
        public void PickingAThemeInTheMapChooserBuildsItsTabsAndShowsItsDresses()
        {
            World.Start();
            RegisterScene(TallenorSceneID.DressupParty);
            World.Prefab("contest_entereffect");
            World.Prefab("map/ui_dressup_store_popup", p => p.AddComponent<GameMapUIStylingMultiScenePopup>().Set("m_ScaleParent", p.Child("Scale")));
            World.Prefab("map/ui_dressup_store_item", p =>
            {
                p.AddComponent<Image>();
                p.AddComponent<GameMapUIStylingMultiSceneButton>().Set("m_NewFlagGo", p.Child("New"));
                LockControl(p);
            });
            new GameObject("MapUI").AddComponent<GameMapUIControl>();
            // The signal opens the theme chooser popup from the map UI.
            World.Get<GameMapUIStylingSceneButtonClickSignal>().Dispatch(GameGLDStylingSceneType.Dressup);
            // The map logs the picked activity as an error.
            EngineLoop.ErrorLog.Clear();
            var chooser = Object.FindObjectOfType<GameMapUIStylingMultiScenePopup>();
            // Clicking the first theme in the chooser leads into the party dress-up scene; two
            // seconds cover the transition.
            chooser.GetComponentInChildren<GameMapUIStylingMultiSceneButton>().OnPointerClick(new PointerEventData(null));
            EngineLoop.Run(2f);

            Assert.Equal(new[] { "dress", "top", "bottom", "sock", "shoes", "accessories" }, Shown(m_CategoryGrid));
            Assert.Equal(new[] { "party_dress_001", "party_dress_002", "party_dress_003" }, Shown(m_ItemGrid));
            Assert.Equal("dress", DressupData.instance.CateGoryID);
            Assert.IsType<DressupAnimationData>(Role.Animation.SceneAnimData);
            // After the switch the map dress-up guide is off, no popup is left, touch is back on
            // and no error was logged.
            Assert.False(GuideData.GetGuideEnable(GuideKey.Map_Dressup));
            Assert.Null(TallenorMainController.Instance.popManager.Top);
            Assert.True(TallenorMainController.Instance.TouchEnable);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void LockedThemeStaysLockedUntilItsProductIsBought()
        {
            // The divine theme is locked, so entering shows the lock popup for the DivineDU
            // product and builds no tabs.
            Enter(TallenorSceneID.DressupDivine);
            var popups = TallenorMainController.Instance.popManager;
            Assert.Equal(TallenorMainController.SceneLockPopupKey, popups.Top.Path);
            Assert.Equal(TallenorStoreID.DivineDU, TallenorMainController.Instance.SceneLockStoreID);
            Assert.Empty(Shown(m_CategoryGrid));

            // Closing the lock popup without buying sends the player back to the map after one
            // step.
            World.CloseSceneLockPopup();
            EngineLoop.Step();
            Assert.Equal(TallenorSceneID.Map, World.Get<GameGlobalData>().CurSceneID);

            TallenorMainController.EnterScene(TallenorSceneID.DressupDivine);
            EngineLoop.Run(0.2f);
            ((BillingService)World.Get<IBillingService>()).TestSetPurchased("DivineDU");
            World.CloseSceneLockPopup();
            EngineLoop.Run(1f);
            Assert.Equal(TallenorSceneID.DressupDivine, World.Get<GameGlobalData>().CurSceneID);
            Assert.Equal(new[] { "divine_dress_001", "divine_dress_002", "divine_dress_003" }, Shown(m_ItemGrid));
        }

        [Fact]
        public void TabTapSwitchesTheGridToItsCategory()
        {
            Enter(TallenorSceneID.DressupParty);
            Tap(m_CategoryGrid, "shoes");
            // Touch stays off while the tab switch runs, and comes back once the grid has been
            // refilled.
            Assert.False(TallenorMainController.Instance.TouchEnable);
            EngineLoop.Run(1f);

            Assert.Equal(new[] { "party_shoes_001", "party_shoes_002", "party_shoes_003" }, Shown(m_ItemGrid));
            Assert.Equal("shoes", DressupData.instance.CateGoryID);
            // The focused tab gets the focus sprite and the previous tab goes back to the normal
            // one.
            Assert.Equal("common_category_btn_focus", m_CategoryGrid.transform.Find("shoes/BG").GetComponent<Image>().sprite.name);
            Assert.Equal("common_category_btn_normal", m_CategoryGrid.transform.Find("dress/BG").GetComponent<Image>().sprite.name);
            Assert.True(TallenorMainController.Instance.TouchEnable);
        }

        [Fact]
        public void LockedTabOpensOnlyAfterAWatchedVideo()
        {
            Enter(TallenorSceneID.DressupParty, GPType.Test_B);
            var videos = (RewardedVideoService)World.Get<IRewardedVideoService>();
            // For this group the bottom tab asks for a rewarded video first; until it is watched
            // the category stays on dress.
            Tap(m_CategoryGrid, "bottom");
            EngineLoop.Run(1f);
            Assert.True(videos.IsShowing);
            Assert.Equal("dress", DressupData.instance.CateGoryID);

            // TestComplete(true) reports the video as watched, which opens the tab.
            videos.TestComplete(true);
            EngineLoop.Run(1f);
            Assert.Equal("bottom", DressupData.instance.CateGoryID);
            Assert.Equal(new[] { "party_bottom_001", "party_bottom_002", "party_bottom_003" }, Shown(m_ItemGrid));
        }

        [Fact]
        public void ItemButtonsShowWornMarkPriceLockAndNewFlag()
        {
            MapScene.Enter(before: DailyBonusTests.PopupPrefab);
            // Seed 249 grants the urban top 002, so the urban scene later shows it as owned and
            // new.
            DailyBonusTests.OpenGift(249);
            RegisterScene(TallenorSceneID.DressupUrban);
            TallenorMainController.EnterScene(TallenorSceneID.DressupUrban);
            EngineLoop.Run(1f);
            Tap(m_CategoryGrid, "top");
            EngineLoop.Run(1f);

            Assert.True(Marked("urban_top_001"));
            Assert.False(Marked("urban_top_002"));
            // GetComponentInChildren with true also finds an inactive label, so this checks the
            // price text only, not whether it is visible.
            Assert.Equal("100", m_ItemGrid.transform.Find("urban_top_002").GetComponentInChildren<Text>(true).text);
            Assert.True(m_ItemGrid.transform.Find("urban_top_003/State/Lock").gameObject.activeSelf);
            Assert.True(m_ItemGrid.transform.Find("urban_top_002/New").gameObject.activeSelf);
            Assert.False(m_ItemGrid.transform.Find("urban_top_001/New").gameObject.activeSelf);
            // Opening the scene with a newly gained item marks the dress-up styling state as
            // changed.
            Assert.True(Styling.StylingStates[GameGLDStylingStateType.Dressup].Changed);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void PuttingOnADressTakesOffTheTopAndBottomItCovers()
        {
            Enter(TallenorSceneID.DressupParty);
            Assert.True(Role.Dress.ItemIsDressed("urban_top_001"));
            m_Played.Clear();

            // A dress covers top and bottom, so putting one on takes off the worn urban top and
            // bottom and leaves hair and shoes.
            Tap(m_ItemGrid, "party_dress_001");

            Assert.True(Role.Dress.ItemIsDressed("party_dress_001"));
            Assert.False(Role.Dress.ItemIsDressed("urban_top_001"));
            Assert.False(Role.Dress.ItemIsDressed("urban_bottom_001"));
            Assert.True(Marked("party_dress_001"));
            // The tap plays exactly one reaction animation, either of the two names.
            Assert.Contains(m_Played.Single(), new[] { "dress_clothes", "dress_nolike" });
            Assert.Equal(new[] { "girl_hair_002_001", "urban_shoes_001", "party_dress_001" }, DressState.WornItemIds);
            Assert.Contains(GameGLDContestPlaceChanceType.ChangeStylingItem, Styling.ContestPlaceChances);
            Assert.NotNull(Role.Dress.GetDressItem("party_dress_001").ItemRenderers[0].transform.Find("Particle_suit"));

            // Tapping an unowned dress buys and wears it at once: the balance drops to 350 and the
            // earlier dress loses its mark.
            Tap(m_ItemGrid, "party_dress_002");
            EngineLoop.Run(1f);
            Assert.True(Role.Dress.ItemIsDressed("party_dress_002"));
            Assert.False(Marked("party_dress_001"));
            Assert.Equal(350, World.Get<GameGLDControl>().RoleProfileUnit.MainRoleCurrencyAmount);
            Assert.True(DressState.IsItemPurchased("party_dress_002"));
        }

        [Fact]
        public void OutfitOutlivesTheScene()
        {
            Enter(TallenorSceneID.DressupParty);
            Tap(m_ItemGrid, "party_dress_001");
            TallenorMainController.EnterScene(TallenorSceneID.DressupUrban);
            EngineLoop.Run(1f);

            Assert.True(Role.Dress.ItemIsDressed("party_dress_001"));
            // A freshly built model still lists the dress, so the worn outfit is stored outside
            // the instance the world holds.
            Assert.Contains("party_dress_001", new TallenorDressStateModel().WornItemIds);
        }

        [Fact]
        public void FifthNewItemPaysTheFashionGoldOnceAndAVideoItemMarksItsContestChance()
        {
            Enter(TallenorSceneID.DressupParty);
            // With the counter at 4, the next new item worn is the fifth; tapping the same dress
            // on, off and on again pays the fashion gold only once, and the HUD shows the same
            // 550.
            World.Get<GameRecordStateModel>().SetData("FashionDesigner_Count", 4);
            Tap(m_ItemGrid, "party_dress_001");
            Tap(m_ItemGrid, "party_dress_001");
            Tap(m_ItemGrid, "party_dress_001");
            Assert.Equal(550, World.Get<GameGLDControl>().RoleProfileUnit.MainRoleCurrencyAmount);
            Assert.Equal("550", GameObject.Find("GoldText").GetComponent<Text>().text);

            var videos = (RewardedVideoService)World.Get<IRewardedVideoService>();
            // This dress needs a video, so it is not worn until the video is reported as watched,
            // which also adds the UsingRV contest chance.
            Tap(m_ItemGrid, "party_dress_003");
            Assert.False(Role.Dress.ItemIsDressed("party_dress_003"));
            videos.TestComplete(true);
            EngineLoop.Run(1f);
            Assert.True(Role.Dress.ItemIsDressed("party_dress_003"));
            Assert.Contains(GameGLDContestPlaceChanceType.UsingRV, Styling.ContestPlaceChances);
        }

        [Fact]
        public void TappingAWornItemTakesItOff()
        {
            Enter(TallenorSceneID.DressupUrban);
            Tap(m_CategoryGrid, "shoes");
            EngineLoop.Run(1f);

            Tap(m_ItemGrid, "urban_shoes_001");

            Assert.False(Role.Dress.ItemIsDressed("urban_shoes_001"));
            Assert.False(Marked("urban_shoes_001"));
            // Taking off the only shoes leaves the shoes category empty.
            Assert.Empty(Role.Dress.GetDressIdsByCategory("shoes"));
        }

        [Fact]
        public void DragOnTheRoleTurnsItAndElsewhereOrbitsTheCamera()
        {
            Enter(TallenorSceneID.DressupParty);
            EngineLoop.Run(1.5f);
            var follow = m_CameraRig.GetComponent<TallenorSceneObjectFollow>();
            var offset = follow.FollowTargetOffset;

            Drag(new Vector2(212f, 384f), 3);
            Release();
            // Three 20-pixel moves over the role, 60 pixels in all, turn it to -20 degrees,
            // checked to one decimal, while the camera offset stays put.
            Assert.Equal(-20f, Mathf.DeltaAngle(0f, Role.transform.eulerAngles.y), 1);
            Assert.Equal(offset, follow.FollowTargetOffset);

            // A drag away from the role orbits the camera while the finger is down, and release
            // returns the offset without turning the role.
            Drag(new Vector2(600f, 300f), 3);
            Assert.NotEqual(offset, follow.FollowTargetOffset);
            Release();
            Assert.Equal(offset, follow.FollowTargetOffset);
            Assert.Equal(-20f, Mathf.DeltaAngle(0f, Role.transform.eulerAngles.y), 1);
        }

        /// <summary>
        /// A finger down at the position, then moves of 20 pixels to the right, a frame each.
        /// </summary>
        private static void Drag(Vector2 from, int moves)
        {
            // The loop runs moves + 1 frames: frame 0 puts the finger down at from, and with 3
            // moves the last frame is at from.x + 60.
            for (int i = 0; i <= moves; i++)
            {
                // The mouse position and the touch list are both set, so code reading either input
                // sees the same drag.
                Input.mousePosition = from + new Vector2(20f * i, 0f);
                Input.SetTouches(World.Finger(0, from.x + 20f * i, from.y));
                EngineLoop.Step();
            }
        }

        private static void Release()
        {
            // An empty touch list lifts the finger.
            Input.SetTouches();
            EngineLoop.Step();
        }

        [Fact]
        public void IdleCycleIsAPoseThenThreeStandbys()
        {
            Enter(TallenorSceneID.DressupParty);
            // Runs until six animations have played or 30 seconds pass; a pose, three standbys and
            // a second pose that differs from the first.
            EngineLoop.RunUntil(() => m_Played.Count >= 6, 30f);

            var poses = new[] { "photo_02", "photo_03", "photo_04" };
            Assert.Contains(m_Played[0], poses);
            Assert.Equal(new[] { "standby", "standby", "standby" }, m_Played.Skip(1).Take(3));
            Assert.Contains(m_Played[4], poses);
            Assert.NotEqual(m_Played[0], m_Played[4]);
        }
    }
}
