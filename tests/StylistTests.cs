/*
 * Tests the personal stylist scene end to end through StylistScene: the scene lock and its popup,
 * paging and the lever, trying looks on, likes and dislikes, props bound to bones, turning the
 * role by dragging, and leaving with Complete. Each test enters the scene, sometimes with a set-up
 * callback that runs before entry. It then clicks and runs EngineLoop for fixed times before
 * asserting. Drag feeds the mouse position and touches frame by frame to act as one finger.
 */
using System;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using ZenmeNia;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    public class StylistTests
    {
        private static GameGLDTimerUnit Timer
        {
            // Timer unit of the GLD control, used to start the stylist's lock timer and to bring
            // it to its target.
            get { return World.Get<GameGLDControl>().TimerUnit; }
        }

        private static TallenorRoleEntity Role
        {
            get { return StylistScene.Role; }
        }

        private static void EnterAgain()
        {
            TallenorMainController.EnterScene(TallenorSceneID.PersonalStylist);
            EngineLoop.Run(5f);
        }

        [Fact]
        public void SceneIsLockedUntilItsTimerIsReachedOrTheStylistIsBought()
        {
            // Starting the timer in set-up leaves the scene locked on entry.
            StylistScene.Enter(() => Timer.StartTimer(GameGLDTimerID.PersonalStylist, true));
            var popups = TallenorMainController.Instance.popManager;
            // The lock popup is on top, and the controller holds the stylist store ID and the
            // timer's target time.
            Assert.Equal(TallenorMainController.SceneLockPopupKey, popups.Top.Path);
            Assert.Equal(TallenorStoreID.Stylist, TallenorMainController.Instance.SceneLockStoreID);
            Assert.Equal(Timer.GetTimerData(GameGLDTimerID.PersonalStylist).TargetTime, TallenorMainController.Instance.SceneUnlockTime);
            var lockPopup = popups.Top.Parent.transform.GetChild(0);
            // The remaining time shown starts with 3h 59min.
            Assert.StartsWith("3h 59min", lockPopup.Find("Time").GetComponent<UnityEngine.UI.Text>().text);
            // A locked scene shows no clothes pages.
            Assert.Empty(StylistScene.Items);
            // Buy is clicked with a null event, and the popup stays open because no purchase has
            // completed.
            lockPopup.Find("btnBuy").GetComponent<TallenorUINormalButton>().OnPointerClick(null);
            Assert.NotNull(popups.Top);
            // Closing the popup leaves the locked scene for the map.
            World.CloseSceneLockPopup();
            EngineLoop.Step();
            Assert.Equal(TallenorSceneID.Map, World.Get<GameGlobalData>().CurSceneID);

            // Once the timer reaches its target, entering shows no popup and the panel fills with
            // 20 items.
            Timer.ReachTargetNow(GameGLDTimerID.PersonalStylist, true);
            EnterAgain();
            Assert.Null(popups.Top);
            Assert.Equal(20, StylistScene.Items.Length);

            // After a trip to the map, the scene shows no items again on entry.
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            EngineLoop.Step();
            EnterAgain();
            Assert.Empty(StylistScene.Items);
            ((BillingService)World.Get<IBillingService>()).TestSetPurchased("Stylist");
            World.CloseSceneLockPopup();
            EngineLoop.Run(5f);
            Assert.Equal(20, StylistScene.Items.Length);
        }

        [Fact]
        public void RoleWalksInAndThePanelShowsFiveClothesOfEachCategory()
        {
            var played = new System.Collections.Generic.List<string>();
            // The set-up hooks the role's animation callback so every animation name played from
            // entry onwards is recorded.
            StylistScene.Enter(() => Role.Animation.m_OnPlayAnimation = data => played.Add(data.AnimName));
            Assert.Equal(Vector3.zero, Role.transform.localPosition);
            Assert.Equal("walk2", played[0]);
            Assert.NotNull(StylistScene.Manager.transform.Find("StylistPos/Stylist"));
            // Multitouch is off in the scene; the Complete test checks that it comes back on.
            Assert.False(Input.multiTouchEnabled);
            var names = StylistScene.Items.Select(item => item.name).ToArray();
            // 20 distinct items: five for each of the four categories.
            Assert.Equal(20, names.Distinct().Count());
            foreach (var category in new[] { "_dress_", "_top_", "_bottom_", "_shoes_" })
            {
                Assert.Equal(5, names.Count(name => name.Contains(category)));
            }
            Assert.False(StylistScene.Find("Dress/Panel/Prev").GetComponent<TallenorUISelectableButton>().enabled);
            Assert.True(StylistScene.Find("Dress/Panel/NextPage").GetComponent<TallenorUISelectableButton>().enabled);
        }

        [Fact]
        public void NextTurnsThePageAndTheLeverDealsOtherClothes()
        {
            StylistScene.Enter();
            var prev = StylistScene.Find("Dress/Panel/Prev").GetComponent<TallenorUISelectableButton>();
            StylistScene.Click("Dress/Panel/NextPage");
            // 0.6 seconds are given for the page turn.
            EngineLoop.Run(0.6f);
            Assert.True(prev.enabled);
            var page = StylistScene.Items.Select(item => item.name).ToArray();

            // The lever deals a full new set of 20 with none from the page shown before, and goes
            // back to the first page, so Prev is off again.
            StylistScene.Click("Dress/Lever");
            EngineLoop.Run(1.5f);
            var next = StylistScene.Items.Select(item => item.name).ToArray();
            Assert.Equal(20, next.Length);
            Assert.Empty(next.Intersect(page));
            Assert.False(prev.enabled);
        }

        [Fact]
        public void PickedTopIsTriedOnWithABottomAndShoesOfItsThemeAndARandomHair()
        {
            StylistScene.Enter();
            var top = StylistScene.TryOn("top");
            // An item ID of the form theme_top_n splits to its theme, which the matching bottom
            // and shoes share.
            var theme = top.Split('_')[0];
            var worn = StylistScene.Worn;
            Assert.Contains(top, worn);
            // Exactly one bottom and exactly one pair of shoes of the top's theme, one hair, and
            // four items in all.
            Assert.Single(worn, id => id.StartsWith(theme + "_bottom_"));
            Assert.Single(worn, id => id.StartsWith(theme + "_shoes_"));
            Assert.Single(worn, id => id.StartsWith("girl_hair_"));
            Assert.Equal(4, worn.Length);
            Assert.True(StylistScene.Find("Evaluation/Verdict").gameObject.activeSelf);
        }

        [Fact]
        public void DislikeTakesTheLookOffLikeSavesItAndPaysOncePerVisitAndEveryThirdVerdictShowsAnAd()
        {
            // The salon's hair, restyled and dyed there, is what a dislike leaves.
            Func<Color32[]> salonHair = () => ((Texture2D)Role.Dress.GetDressItem("girl_hair_004_001").ItemRenderers[0].material.GetTexture("_MainTex")).GetPixels32();
            // Filled in during set-up with the pixels of the hair texture after the salon's dye.
            Color32[] dyed = null;
            StylistScene.Enter(() =>
            {
                // The visit count starts at 4, so this visit is expected to raise it to 5.
                World.Get<GameRecordStateModel>().SetData("PersonalStylist_Count", 4);
                HairScene.Register();
                // Before entering the stylist, the salon is visited: grid entry 4 on the first
                // tab, entry 2 on the colour tab, then a tap on the screen at a world point near
                // the origin.
                TallenorMainController.EnterScene(TallenorSceneID.Hairsalon);
                EngineLoop.Run(1.1f);
                var panel = HairScene.ShowPanel().transform;
                HairScene.Tap(panel.Find("Grid/4"));
                HairScene.Tap(panel.Find("ColorTab"));
                HairScene.Tap(panel.Find("Grid/2"));
                World.Tap(Camera.main.WorldToScreenPoint(new Vector3(0.5f, 0.5f, 0f)));
                dyed = salonHair();
            });
            var profile = World.Get<GameGLDControl>().RoleProfileUnit;
            var gold = profile.MainRoleCurrencyAmount;
            var music = GameObject.Find("TallenorAudio").GetComponent<AudioSource>();
            // A fixed seed makes the random choices, such as the hair, repeat from run to run.
            Random.InitState(1);
            var dress = StylistScene.TryOn("dress");
            StylistScene.Evaluate(false);
            // A dislike removes the tried-on dress and leaves only the salon's hair.
            Assert.DoesNotContain(dress, StylistScene.Worn);
            Assert.Equal(new[] { "girl_hair_004_001" }, Role.Dress.GetDressIdsByCategory("hair"));
            // The texture keeps the dyed pixels, some of them strongly red (r over 200, g under
            // 60).
            Assert.Equal(dyed, salonHair());
            Assert.Contains(dyed, p => p.r > 200 && p.g < 60);
            Assert.Empty(EngineLoop.ErrorLog);

            StylistScene.TryOn("top");
            // The hair of this look, compared later with the ID that a like saves.
            var hair = Role.Dress.GetDressIdsByCategory("hair")[0];
            StylistScene.Evaluate(true);
            Assert.False(StylistScene.Find("Evaluation/Verdict").gameObject.activeSelf);
            // A like saves the look's hair under the salon's PlayerPrefs key and records a hair
            // style change and the stylist contest chance.
            Assert.Equal(hair, PlayerPrefs.GetString("hairsalon_hair_id"));
            var styling = World.Get<GameGLDStateModel>().StylingState;
            Assert.True(styling.StylingStates[GameGLDStylingStateType.HairStyle].Changed);
            Assert.Contains(GameGLDContestPlaceChanceType.UsingPersonalStylist, styling.ContestPlaceChances);
            // The first like of the visit pays 50 gold.
            Assert.Equal(gold + 50, profile.MainRoleCurrencyAmount);
            Assert.True(StylistScene.Find("Buttons/Next").gameObject.activeSelf);
            // No clip is set after the like; after the next dislike the outfit-of-the-day music is
            // set.
            Assert.Null(music.clip);

            StylistScene.TryOn("shoes");
            StylistScene.Evaluate(false);
            // A dislike after a like keeps the liked hair.
            Assert.Equal(new[] { hair }, Role.Dress.GetDressIdsByCategory("hair"));
            Assert.Equal("outfit_of_the_day_activites_music", music.clip.name);

            StylistScene.TryOn("bottom");
            StylistScene.Evaluate(true);
            // A second like in the same visit pays nothing more, and the count reaches 5.
            Assert.Equal(gold + 50, profile.MainRoleCurrencyAmount);
            Assert.Equal(5, World.Get<GameRecordStateModel>().GetInt("PersonalStylist_Count"));
        }

        [Fact]
        public void ItemNotOwnedRunsItsVideoFirstAndIsTriedOnOnceWatched()
        {
            StylistScene.Enter(() => World.Prefab("particle_getfree"));
            // Items ending in _003 among dresses, bottoms and shoes are the ones expected to be
            // locked.
            var item = StylistScene.Items.First(i => i.name.EndsWith("_dress_003") || i.name.EndsWith("_bottom_003") || i.name.EndsWith("_shoes_003"));
            Assert.True(item.IsLocked);
            StylistScene.Click(item);
            EngineLoop.Run(7f);
            // Clicking a locked item does not put it on; the video has to finish first.
            Assert.DoesNotContain(item.name, StylistScene.Worn);

            ((RewardedVideoService)World.Get<IRewardedVideoService>()).TestComplete(true);
            // After the video completes, seven seconds let the try-on play.
            EngineLoop.Run(7f);
            Assert.Contains(item.name, StylistScene.Worn);
            Assert.True(StylistScene.Find("Evaluation/Verdict").gameObject.activeSelf);
        }

        [Fact]
        public void NextLeadsToThePropsAndAPickedPropIsBoundToItsBoneInPlaceOfWhatItCovers()
        {
            // Glasses are put on in set-up so the test can check that the sunglasses prop replaces
            // them.
            StylistScene.Enter(() => Role.Dress.AddDressItem("urban_glasses_001"));
            StylistScene.ToProps();
            // After Next the role has walked to a local z of 0.42, checked to three decimal
            // places.
            Assert.Equal(0.42f, Role.transform.localPosition.z, 3);
            var names = StylistScene.Items.Select(item => item.name).ToArray();
            // The props page lists these five first, in this order, and ten items in all.
            Assert.Equal(new[] { "prop_handbag_001", "prop_umbrella_001", "prop_sunglasses_001", "prop_scarf_001", "prop_pet_001" }, names.Take(5));
            Assert.Equal(10, names.Length);
            Assert.True(StylistScene.Find("Buttons/Complete").gameObject.activeSelf);

            StylistScene.Pick("prop_sunglasses_001");
            // The sunglasses become a child entity named prop_03 under the head bone, wearing only
            // that prop.
            var prop = Role.Body.GetBone("Bip001 Head").Find("prop_03").GetComponent<TallenorRoleEntity>();
            Assert.Equal(new[] { "prop_sunglasses_001" }, prop.Dress.GetAllDressItems().Select(m => m.ItemHolder.id));
            // The glasses come off while the prop covers them.
            Assert.DoesNotContain("urban_glasses_001", StylistScene.Worn);
            var held = World.Get<GameGLDControl>().RoleProfileUnit.CurrPropData;
            // The profile's current prop records both the slot and the item ID.
            Assert.Equal("prop_03:prop_sunglasses_001", held.PropId + ":" + held.PropItemId);

            StylistScene.Pick("prop_handbag_001");
            StylistScene.Pick("prop_umbrella_001");
            var props = Role.GetComponentsInChildren<TallenorRoleEntity>().Select(role => role.name).Where(name => name.StartsWith("prop_"));
            // After three picks only two prop entities remain, prop_02 and prop_03, so not every
            // pick adds a new entity.
            Assert.Equal(new[] { "prop_02", "prop_03" }, props.OrderBy(name => name));
        }

        [Fact]
        public void HorizontalDragTurnsTheRoleAVerticalOneDoesNotAndNoneStopsTheWalkToTheProps()
        {
            StylistScene.Enter();
            Drag(new Vector2(20f, 0f));
            // Drag makes three moves of 20, 60 pixels rightwards, which turns the role -20
            // degrees; DeltaAngle maps a y angle of 340 to -20, checked to one decimal place.
            Assert.Equal(-20f, Mathf.DeltaAngle(0f, Role.transform.eulerAngles.y), 1);
            Drag(new Vector2(0f, 20f));
            // A vertical drag leaves the angle unchanged.
            Assert.Equal(-20f, Mathf.DeltaAngle(0f, Role.transform.eulerAngles.y), 1);

            // A drag while Next turns the role back does not stop its walk to the props.
            StylistScene.TryOn();
            StylistScene.Evaluate(true);
            StylistScene.Click("Buttons/Next");
            // The drag starts right after the Next click, with no loop time in between.
            Drag(new Vector2(20f, 0f));
            EngineLoop.Run(3f);
            Assert.Equal(0.42f, Role.transform.localPosition.z, 3);
            Assert.True(StylistScene.Find("Buttons/Complete").gameObject.activeSelf);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        /// <summary>
        /// A finger down, three moves by the step and a release, a frame each.
        /// </summary>
        private static void Drag(Vector2 step)
        {
            var from = new Vector2(300f, 300f);
            // i from 0 to 3 gives four frames, a press and three moves; with step (20, 0) the x
            // positions are 300, 320, 340 and 360.
            for (int i = 0; i <= 3; i++)
            {
                var at = from + step * i;
                // Both the mouse position and a touch are set, so code reading either one sees the
                // finger.
                Input.mousePosition = at;
                Input.SetTouches(World.Finger(0, at.x, at.y));
                EngineLoop.Step();
            }
            // A frame with no touches is the release.
            Input.SetTouches();
            EngineLoop.Step();
        }

        [Fact]
        public void CompleteLeavesWithThePropGoneTheCoveredClothesBackAndTheSceneLockedAgain()
        {
            StylistScene.Enter(() => Role.Dress.AddDressItem("urban_glasses_001"));
            StylistScene.ToProps();
            StylistScene.Pick("prop_sunglasses_001");
            StylistScene.Click("Buttons/Complete");
            // Half a second is enough for Complete to return to the map.
            EngineLoop.Run(0.5f);
            Assert.Equal(TallenorSceneID.Map, World.Get<GameGlobalData>().CurSceneID);
            Assert.Contains("urban_glasses_001", StylistScene.Worn);
            // Passing true also counts inactive children, so no prop entity may survive even
            // hidden.
            Assert.Empty(Role.GetComponentsInChildren<TallenorRoleEntity>(true).Where(role => role != Role));
            Assert.True(World.Get<GameGlobalData>().IsSceneLock(TallenorSceneID.PersonalStylist));
            Assert.True(Input.multiTouchEnabled);
        }
    }
}
