/*
 * Drives the contest scene end to end under xUnit, using the statically imported ContestScene
 * helpers (Enter, Click, Vote, PlayToPhotos, Step, Data, Manager). Each test enters the scene and
 * acts by pressing buttons, firing data signals or feeding fake pointer, mouse and key input. It
 * then advances the engine with EngineLoop.Step or Run and asserts on the contest data, the
 * current scene, currency, timers and open panels. The private helpers find cards, grid items and
 * modals, and Catwalk plays the timed tap round frame by frame while collecting the effects the
 * data signals. The order of presses and time steps matters, because panels opening and scene
 * changes often appear only after the engine advances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;
using static Game.Tests.ContestScene;
using E = Game.ContestCatwalkEffectType;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    public class ContestTests
    {
        /// <summary>
        /// Resolved from World on every access, so each test sees the control of its own freshly
        /// built world.
        /// </summary>
        private static GameGLDControl Gld { get { return World.Get<GameGLDControl>(); } }

        private static GameGLDTimerUnit Timers { get { return Gld.TimerUnit; } }

        private static TallenorSceneID Scene { get { return World.Get<GameGlobalData>().CurSceneID; } }

        /// <summary>
        /// Matches the handle path exactly, so callers pass either a full "UIPrefabs/..." path or
        /// the bare name the popup was opened with.
        /// </summary>
        private static bool Shown(string path)
        {
            return Object.FindObjectsOfType<AppModalView>().Any(view => view.Handle.Path == path);
        }

        private static bool BonusShown
        {
            // FindObjectOfType only returns active objects, so a hidden but still existing bonus
            // panel counts as not shown.
            get { return Object.FindObjectOfType<ContestBonusPanel>() != null; }
        }

        private static void NoExceptions()
        {
            // Looser than Assert.Empty on the log: logged errors pass unless one of them mentions
            // an exception.
            Assert.DoesNotContain(EngineLoop.ErrorLog, e => e.Contains("Exception"));
        }

        private static Transform Card(ContestStageType type)
        {
            // Looks under the first child of the current step, e.g. ContestStageType.OOTD gives
            // "CardOOTD", and returns null when that card is absent.
            return Step.GetChild(0).Find("Card" + type);
        }

        private static Transform FilterSticker { get { return Step.GetComponentInChildren<ContestFilterStickerView>().transform; } }

        private static Transform Item(string grid, int index)
        {
            // The grid name is "Filter" or "Sticker", giving "GridFilter" or "GridSticker", and
            // the index is the child's position in that grid.
            return FilterSticker.Find("Grid" + grid).GetChild(index);
        }

        private static void Press(Transform button)
        {
            // Calls the click handler directly with no pointer data, so raycasting and the event
            // system play no part in the press.
            button.GetComponent<TallenorUINormalButton>().OnPointerClick(null);
        }

        /// <summary>
        /// Plays the catwalk round's 35 s, tapping each prompt on show that the rule picks by its
        /// look ("good", "bad" or "photo").
        /// </summary>
        private static List<E> Catwalk(Func<ContestCatwalkItemView, string, bool> tap)
        {
            var effects = new List<E>();
            // The list collects every effect the round signals, Miss included, in the order they
            // fire.
            Data.signalCatwalkEffect.AddListener(effects.Add);
            // 35 * 30 = 1050 steps, thirty for each second of the round.
            for (int frame = 0; frame < 35 * 30; frame++)
            {
                // Prompts are queried again on every frame because they spawn and disappear while
                // the round runs.
                foreach (var item in Step.GetComponentsInChildren<ContestCatwalkItemView>())
                {
                    var image = item.GetComponent<Image>();
                    // A prompt only counts as on show when its Image is enabled and has a sprite,
                    // and the sprite's name is what the rule receives as the look.
                    if (image.enabled && image.sprite != null && tap(item, image.sprite.name))
                    {
                        ((IPointerDownHandler)item).OnPointerDown(null);
                    }
                }
                // The taps land before this step, so the frame's update resolves them.
                EngineLoop.Step();
            }
            return effects;
        }

        private static void Drag(Transform item, float x, float y)
        {
            var button = item.GetComponent<TallenorUIDragButton>();
            // Screen point (512, 384) maps to the sticker panel's local origin, so a drag to x =
            // 50, y = 30 ends at local (50, 30). The delta is non-zero so the button treats the
            // gesture as real movement.
            var at = new PointerEventData(null) { position = new Vector2(512f + x, 384f + y), delta = Vector2.up };
            // Begin, drag and end share one event, so the item jumps straight to its drop point.
            button.OnBeginDrag(at);
            button.OnDrag(at);
            button.OnEndDrag(at);
            // One step lets the drop be processed before the caller inspects stickers.
            EngineLoop.Step();
        }

        [Fact]
        public void TheDoorOpensTheStageSelectionWithTheRoleReady()
        {
            // Register runs before the map is entered, so the contest scene can be reached from
            // it.
            MapScene.Enter(before: Register);
            MapScene.TapWorld(new Vector3(1.2f, 1f, 0f));
            // Three seconds cover the walk to the door and the scene load.
            EngineLoop.Run(3f);
            var role = World.Get<TallenorRoleControl>().CurRole;
            Assert.True(role.gameObject.activeSelf);
            Assert.StartsWith("contest_", role.Animation.CurrAnimData.AnimName);
            Assert.Equal(ContestStep.SelectScene, Data.currentStep);
            // The OOTD card's stage has type Basic, which is what the selection then reports.
            Press(Card(ContestStageType.OOTD));
            Assert.Equal(ContestStageType.Basic, Data.currentSelectStageInfo.type);
            // Back lives on the canvas beside the scene manager, not inside the current step.
            Press(Manager.transform.parent.Find("Canvas/Back"));
            Assert.Equal(TallenorSceneID.Map, Scene);
            // Stricter than NoExceptions: no error may be logged at all.
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void CardsShowTheirRewardAndCooldownUntilTheContestIsBought()
        {
            // Starting the Normal timer before entry makes that card greyed out and cooling down
            // while VIP stays open.
            Enter(() => Timers.StartTimer(GameGLDTimerID.ContestStageNormal, true));
            var normal = Card(ContestStageType.Normal);
            // The reward is formatted with a thousands separator.
            Assert.Equal("+2,000", Card(ContestStageType.VIP).Find("Reward/Text").GetComponent<Text>().text);
            Assert.True(normal.Find("imgGreyMask").gameObject.activeSelf && !Card(ContestStageType.VIP).Find("imgGreyMask").gameObject.activeSelf);
            // The timer was just started, so the remaining time reads in its 59th minute.
            Assert.StartsWith("59m ", normal.Find("CD/TxtTime").GetComponent<Text>().text);

            ((BillingService)World.Get<IBillingService>()).TestSetPurchased("Contest");
            // The store update signal makes the cards refresh, and the following step applies it
            // to the views.
            World.Get<TallenorStoreUpdateStateSignal>().Dispatch();
            EngineLoop.Step();
            // Buying the contest clears the grey mask and completes the Normal cooldown timer.
            Assert.False(normal.Find("imgGreyMask").gameObject.activeSelf);
            Assert.True(Timers.GetTimerData(GameGLDTimerID.ContestStageNormal).IsTargetReached);
        }

        [Fact]
        public void BackFromGettingReadyTheBonusReopensAndAPickedStageOffersItOrAVideoOrThePurchase()
        {
            // Both cooldowns run, and the hair salon scene is registered so the bonus panel's
            // button can travel there.
            Enter(() =>
            {
                Timers.StartTimer(GameGLDTimerID.ContestStageNormal, true);
                Timers.StartTimer(GameGLDTimerID.ContestStageVIP, true);
                HairScene.Register();
            });
            Press(Card(ContestStageType.OOTD));
            Click("Hairsalon");
            // InReady is set while the player gets ready elsewhere, and the bonus panel is gone.
            Assert.True(Scene == TallenorSceneID.Hairsalon && ContestData.InReady && !BonusShown);
            HairScene.Tap(HairScene.Get("Complete"));
            EngineLoop.Run(0.5f);
            // Completing the hairstyle returns to the contest, reopens the bonus panel and clears
            // InReady.
            Assert.True(BonusShown && !ContestData.InReady);
            // The OOTD selection survives the round trip.
            Assert.Equal(ContestStageType.Basic, Data.currentSelectStageInfo.type);
            Click("btnClose");
            var video = (RewardedVideoService)World.Get<IRewardedVideoService>();
            // The check runs before each press: pressing the cooling VIP card opens neither the
            // bonus panel nor a video.
            foreach (var type in new[] { ContestStageType.VIP, ContestStageType.Normal })
            {
                Assert.False(BonusShown || video.IsShowing);
                Press(Card(type));
            }
            // The rewarded video started by the Normal card finishes with success.
            video.TestComplete(true);
            EngineLoop.Run(0.5f);
            // The video unlocks the Normal card's Colorful stage and stops its cooldown.
            Assert.True(BonusShown);
            Assert.Equal(ContestStageID.Colorful, Data.currentSelectStageInfo.stageID);
            Assert.False(Timers.GetTimerData(GameGLDTimerID.ContestStageNormal).IsTiming);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void GettingReadyStartsTheCatwalkOnTheStageAfterTheHowToPlay()
        {
            Enter();
            // Selecting by signal skips the card, so no cooldown or video check is involved.
            Data.signalSelectStage.Dispatch(Data.getStageInfoByID(ContestStageID.Colorful));
            Click("btnBounsReady");
            Assert.Equal(ContestStep.Catwalk, Data.currentStep);
            Assert.False(BonusShown);
            // Getting ready for the Normal stage starts its cooldown timer.
            Assert.True(Timers.GetTimerData(GameGLDTimerID.ContestStageNormal).IsTiming);
            Assert.Equal("LightCamera", Data.SceneLightCamera.name);
            var photos = 0;
            // Counts the photo prompts the catwalk creates.
            Data.signalCreatePhotoCatwalkItem.AddListener(() => photos++);
            // Closing the how-to-play starts the catwalk and the pose animation.
            Click("btnClose");
            var role = World.Get<TallenorRoleControl>().CurRole;
            Assert.StartsWith("photo_pose", role.Animation.CurrAnimData.AnimName);
            EngineLoop.Run(1f);
            // Exactly one photo prompt appears in the first second.
            Assert.Equal(1, photos);
            Data.signalRolePlayLoser.Dispatch();
            // The loser signal switches the animation at once, with no engine step.
            Assert.Equal("contest_loser", role.Animation.CurrAnimData.AnimName);
        }

        [Fact]
        public void AWholeContestPaysTheRoundTheVotesAndTheResultThenRanksAndMovesOn()
        {
            Enter(() =>
            {
                // Rank prefabs, 170 fans and the Makeup styling state are set up before entry so
                // the result and rank screens have data.
                RankTests.RankPrefabs();
                World.Get<GameGLDStateModel>().Ranking.Fans = 170;
                Gld.StateUnit.UpdateStylingState(GameGLDStylingStateType.Makeup);
            });
            var profile = Gld.RoleProfileUnit;
            Press(Card(ContestStageType.OOTD));
            Click("btnBounsReady");
            Click("btnClose");
            // Taps every good and photo prompt and lets bad ones pass.
            var effects = Catwalk((item, look) => look != "bad");
            Assert.Contains(GameGLDContestPlaceChanceType.WinMiniGame, Gld.StateModel.StylingState.ContestPlaceChances);
            // Each non-Miss effect pays 5 gold on top of the starting gold, e.g. 12 hits add 60.
            Assert.Equal(GameGLDStateModel.NewGameGold + 5 * effects.Count(e => e != E.Miss), profile.MainRoleCurrencyAmount);
            // The three catwalk shots fill selection buttons 1 to 3.
            for (int i = 1; i <= 3; i++)
            {
                Assert.Same(Data.playerPhotoDict[i], Step.GetChild(0).Find("btnSelectPhoto" + i + "/content").GetComponent<Image>().sprite.texture);
            }
            Click("btnSelectPhoto2");
            // Choosing photo 2 places that same texture in slot 0, the slot the later steps use.
            Assert.Same(Data.playerPhotoDict[2], Data.playerPhotoDict[0]);

            Click("btnSelectPhotoNext");
            EngineLoop.Run(1f);
            Click("btnFilterNext");
            Click("btnStickerNext");
            // Eight seconds cover the upload and the move to voting.
            EngineLoop.Run(8f);
            // Gold is read here so that only the vote and result payouts are measured from now on.
            var gold = profile.MainRoleCurrencyAmount;
            Vote(5);
            EngineLoop.Run(1f);
            // Full hearts count the won votes.
            var wins = Step.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Heart") && i.sprite.name == "full");
            // Each won vote pays 20, e.g. 3 wins add 60.
            Assert.Equal(gold + 20 * wins, profile.MainRoleCurrencyAmount);
            // The null-conditional skips images without a sprite; the lost votes show as empty
            // hearts.
            Assert.Equal(5 - wins, Step.GetComponentsInChildren<Image>().Count(i => i.sprite?.name == "empty"));
            Click("btnVoteAside");
            EngineLoop.Run(1f);
            Assert.Equal(ContestStep.Result, Data.currentStep);

            // Twenty seconds let the result sequence finish paying out.
            EngineLoop.Run(20f);
            var result = Gld.ContestUnit.CurrContestResultData;
            var podium = Step.GetChild(0);
            Assert.Equal(gold + 20 * wins + result.CoinNum, profile.MainRoleCurrencyAmount);
            // The contest raises fans from 170 to 185.
            Assert.Equal(185, profile.MainRoleProfile.Fans);
            Assert.Equal("You", podium.Find("Item1/txtName").GetComponent<Text>().text);
            // The rank marker child is the place's enum value plus one, so a place whose value is
            // 0 activates Rank1.
            Assert.True(podium.Find("Item1/Rank" + ((int)result.Place + 1)).gameObject.activeSelf);
            Assert.Equal("X 0", podium.Find("txtBonusCount").GetComponent<Text>().text);

            // A finger sweeps the row of coin and fans stars in.
            var at = World.ScreenOf(podium.Find("GoldStars/StarTempRoot")) + new Vector3(-260f, -5f, 0f);
            // The button is held for the whole sweep of 53 positions 10 pixels apart, from 260
            // left to 260 right of the star root.
            Input.SetMouseButton(0, true);
            for (int x = 0; x <= 520; x += 10)
            {
                Input.mousePosition = at + new Vector3(x, 0f, 0f);
                EngineLoop.Step();
            }
            Input.SetMouseButton(0, false);
            EngineLoop.Run(5f);
            // The rank moves to 19 out of 21 and shows as going up.
            Assert.Equal("19/21", podium.Find("Rank/RankText").GetComponent<Text>().text);
            Assert.Equal("up", podium.Find("Rank/RankIndicatorImage").GetComponent<Image>().sprite.name);
            // The result readied today's gift, which the rank popup opens.
            Assert.True(Object.FindObjectOfType<RankPopupControl>() != null && RankGiftData.Instance.DayIndex == 2);

            // Closing the rank popup and then the result leaves for the map.
            Click("popup_close_rank");
            Click("btnClose");
            Assert.Equal(TallenorSceneID.Map, Scene);
            NoExceptions();
        }

        [Fact]
        public void TapsRateByHeightMissesAndBadPromptsMakeTheLoserAndTheGuidePausesOnTheFirstTwo()
        {
            // Resetting the guide flag makes the tutorial guide run during the catwalk.
            Enter(() => PlayerPrefs.SetInt(GuideKey.Guide_Over, 0));
            Press(Card(ContestStageType.OOTD));
            // A fixed seed set before the round starts makes the prompt sequence repeatable.
            Random.InitState(3);
            Click("btnBounsReady");
            // Two Perfects, then Good, Miss, Miss, Cool, Miss, Miss three times: 20 planned
            // effects, 12 of them Miss.
            var plan = new[] { E.Perfect, E.Perfect }.Concat(Enumerable.Repeat(new[] { E.Good, E.Miss, E.Miss, E.Cool, E.Miss, E.Miss }, 3).SelectMany(p => p)).ToArray();
            // Each good prompt takes the next planned effect when first seen, and top records its
            // highest position so far.
            var given = new Dictionary<ContestCatwalkItemView, E>();
            var top = new Dictionary<ContestCatwalkItemView, float>();
            int bad = 0, pauses = 0, losers = 0;
            Data.signalRolePlayLoser.AddListener(() => losers++);
            var effects = Catwalk((item, look) =>
            {
                // Photo prompts are never tapped; bad prompts are always tapped and counted.
                if (look != "good")
                {
                    bad += look == "bad" ? 1 : 0;
                    return look == "bad";
                }
                var y = item.transform.localPosition.y;
                if (!given.ContainsKey(item))
                {
                    given[item] = plan[given.Count];
                    top[item] = y;
                }
                top[item] = Mathf.Max(top[item], y);
                // A pause counts only while time is stopped and the guide sits beside the prompt.
                var paused = Time.timeScale == 0f && item.transform.parent.GetComponentInChildren<CCGuideManager>() != null;
                pauses += paused ? 1 : 0;
                // Good on show, Cool 120 below the peak on the way down, Perfect at the guided peak.
                return given[item] == E.Good || (given[item] == E.Cool && y < top[item] - 120f) || (given[item] == E.Perfect && paused);
            });
            // The guide pauses for the first two prompts only, and time runs normally afterwards.
            Assert.Equal(2, pauses);
            Assert.Equal(1f, Time.timeScale);
            // Every planned effect is signalled, untapped Misses included, though not necessarily
            // in plan order.
            Assert.Equal(given.Values.OrderBy(e => e), effects.OrderBy(e => e));
            Assert.True(bad > 0);
            // The loser plays once per bad tap and once per three Misses, e.g. 2 bad taps and 12
            // Misses give 6.
            Assert.Equal(bad + effects.Count(e => e == E.Miss) / 3, losers);
            // Only the 8 non-Miss effects pay, adding 40 gold.
            Assert.Equal(GameGLDStateModel.NewGameGold + 5 * effects.Count(e => e != E.Miss), Gld.RoleProfileUnit.MainRoleCurrencyAmount);
            // With this many misses the mini game is not won.
            Assert.DoesNotContain(GameGLDContestPlaceChanceType.WinMiniGame, Gld.StateModel.StylingState.ContestPlaceChances);
            NoExceptions();
        }

        [Fact]
        public void TheFactoryShootsThePlayersPosesAndRandomRivals()
        {
            Enter();
            PlayToPhotos(ContestStageID.Colorful, false);
            // Slot 0 holds the chosen photo and slots 1 to 3 the poses.
            Assert.Equal(new[] { 0, 1, 2, 3 }, Data.playerPhotoDict.Keys.OrderBy(k => k));
            Assert.Equal(Data.PHOTO_SHOOT_W, Data.playerPhotoDict[3].width);
            var progress = new System.Collections.Generic.List<float>();
            Data.signalCreateFactoryPhotoProgress.AddListener(progress.Add);
            // Asks the factory for four random rival photos, with no pose name.
            Data.signalPhotoFactoryCreatePhoto.Dispatch(4, ContestPhotoFactoryType.Random, string.Empty);
            EngineLoop.Run(1f);
            // Progress is reported once per photo, in quarters of the four requested.
            Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, progress);
            // Vote textures are shot at half the player's photo width.
            Assert.Equal(Data.PHOTO_SHOOT_W / 2, Data.votePhotoTextureList[3].width);
            // The factory is switched off once it is done.
            Assert.False(Manager.transform.parent.Find("Factory").gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void FiltersTintThePhotoAndTheOddOnesNeedAVideo()
        {
            Enter();
            PlayToPhotos(ContestStageID.OOTD);
            var photo = FilterSticker.Find("ContentImage").GetComponent<Image>();
            Assert.Equal(0f, FilterSticker.localPosition.x);
            // Slot 2 holds no photo on the OOTD stage.
            Assert.True(Data.playerPhotoDict[2] == null);
            Press(Item("Filter", 2));
            // Filter 2 is free and sets the photo material's saturation to 0.6.
            Assert.Equal(0.6f, photo.material.GetFloat("_Saturation"));
            Press(Item("Filter", 1));
            // Filter 1 needs a video, so the chosen filter stays 2 until the video completes.
            Assert.Equal(2, Data.playerFilterType);
            ((RewardedVideoService)World.Get<IRewardedVideoService>()).TestComplete(true);
            Assert.Equal(1, Data.playerFilterType);
            // Switching to filter 1 deselects filter 2.
            Assert.False(Item("Filter", 2).GetComponent<ContestFilterItemView>().IsSelected);
            Press(Item("Filter", 1));
            // Pressing the selected filter again clears the choice to -1 and drops the filter
            // shader.
            Assert.Equal(-1, Data.playerFilterType);
            Assert.NotEqual(GameInstaFilterData.ShaderName, photo.material.shader.name);
        }

        [Fact]
        public void StickersAreAddedMovedScaledTurnedDeletedAndTheLookIsSaved()
        {
            Enter();
            PlayToPhotos(ContestStageID.OOTD);
            Click("btnFilterNext");
            Assert.Equal(ContestStep.Sticker, Data.currentStep);
            Press(Item("Sticker", 0));
            Press(Item("Sticker", 1));
            Drag(Item("Sticker", 2), 300f, 0f);
            // The two presses and the drop at x = 300 leave a single sticker.
            Assert.Single(Data.Stickers);
            // A drop at (50, 30) adds a second sticker at that spot and deselects the first.
            Drag(Item("Sticker", 2), 50f, 30f);
            var sticker = Data.Stickers[1].transform;
            Assert.Equal(new Vector3(50f, 30f, 0f), sticker.localPosition);
            Assert.False(Data.Stickers[0].isSelected);

            // Dragging the scale handle resizes and turns the sticker content together.
            Drag(sticker.Find("Scale"), 50f, -100f);
            var content = sticker.Find("Content");
            Assert.Equal(141.4f, content.GetComponent<RectTransform>().sizeDelta.x, 1);
            Assert.Equal(315f, content.localEulerAngles.z, 1);
            Drag(content, 0f, 0f);
            Assert.Equal(101f, sticker.localPosition.y, 0);
            // Closing removes the selected sticker, leaving the first one.
            Click("btnOperateClose");
            Assert.Single(Data.Stickers);

            // Downloading writes the preview into the Album folder under persistent data.
            Click("btnDownload");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", "contest_preview.png")));
            NoExceptions();
        }

        [Fact]
        public void AnUnboughtVipContestUploadsVotesAndShowsItsResultLater()
        {
            Enter();
            // Movie is a VIP stage that has not been bought.
            PlayToPhotos(ContestStageID.Movie);
            Press(Item("Filter", 2));
            Click("btnFilterNext");
            Press(Item("Sticker", 0));
            Click("btnStickerNext");
            Assert.True(Shown("UIPrefabs/Panel_Uploading"));
            // Placing a sticker records the UsingSticker chance.
            Assert.Contains(GameGLDContestPlaceChanceType.UsingSticker, Gld.StateModel.StylingState.ContestPlaceChances);
            EngineLoop.Run(3f);
            Assert.True(Shown("UIPrefabs/Panel_Preview") && !Shown("UIPrefabs/Panel_Uploading"));
            // Ten photos are ready to vote on.
            Assert.Equal(10, Data.votePhotoTextureList.Count);
            EngineLoop.Run(5f);
            Assert.Equal(ContestStep.Vote, Data.currentStep);
            // The factory object is destroyed after voting starts, and Unity's destroyed objects
            // compare equal to null.
            Assert.True(Manager.transform.parent.Find("Factory") == null);

            Vote(5);
            EngineLoop.Run(6f);
            // An unbought VIP contest ends on the map with its result pending under a running
            // timer.
            Assert.Equal(TallenorSceneID.Map, Scene);
            Assert.True(Data.contestSaveData.isNeedResult);
            Assert.Equal(ContestStageID.Movie, Data.contestSaveData.vipStageID);
            Assert.True(Timers.GetTimerData(GameGLDTimerID.ContestStageVIPResult).IsTiming);

            // A normal contest uploaded meanwhile leaves the pending result's stickers and filter.
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            EngineLoop.Run(0.5f);
            PlayToPhotos(ContestStageID.Colorful);
            Click("btnFilterNext");
            Press(Item("Sticker", 1));
            Click("btnStickerNext");
            EngineLoop.Run(3f);

            // InDirectResult makes the entry jump straight to the result step.
            ContestData.InDirectResult = true;
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            EngineLoop.Run(1f);
            Assert.Equal(ContestStep.Result, Data.currentStep);
            // The pending Movie result comes back, while the saved VIP stage now differs from
            // Movie.
            Assert.Equal(ContestStageID.Movie, Data.currentSelectStageInfo.stageID);
            Assert.NotEqual(ContestStageID.Movie, Data.contestSaveData.vipStageID);
            Assert.Equal(Data.PHOTO_SHOOT_W, Data.playerPhotoDict[0].width);
            // The filter and the single sticker are those of the VIP contest, not the later
            // Colorful one.
            Assert.Equal(2, Data.playerFilterType);
            Assert.Equal("sticker_01", Data.playerStickerSaveInfos.Single().fileName);
            Assert.Equal(GameGLDContestPlace.Third, Gld.ContestUnit.CurrContestResultData.Place);
            // Showing the result clears the pending flag.
            Assert.False(Data.contestSaveData.isNeedResult);
            NoExceptions();
        }

        [Fact]
        public void AfterTheRankTheRatingShowsOnceThenTheStoreOfferUnlessBought()
        {
            Enter();
            // Three rounds: the rating first, then the store offer, then nothing once FullVersion
            // is bought.
            foreach (var popup in new[] { "Panel_RateUSPop", "Store_Special", null })
            {
                if (popup == null)
                {
                    ((BillingService)World.Get<IBillingService>()).TestSetPurchased("FullVersion");
                }
                TallenorMainController.EnterScene(TallenorSceneID.Contest);
                EngineLoop.Run(0.5f);
                // Closing the rank popup is what triggers the follow-up popup and the return to
                // the map.
                World.Get<TallenorPopupClosedSignal>().Dispatch("RankPopup");
                EngineLoop.Run(0.5f);
                if (popup != null)
                {
                    Assert.True(Shown(popup));
                    Click("btnClose");
                }
                Assert.Equal(TallenorSceneID.Map, Scene);
            }
        }

        [Fact]
        public void BackLeavesAndCleansUpThePhotosStateAndProp()
        {
            // A held prop is set up before entry so its hand object exists.
            Enter(() => Gld.RoleProfileUnit.CurrPropData = new GameGLDRolePropData("prop_05", "x"));
            var prop = World.Get<TallenorRoleControl>().CurRole.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 L Hand/prop_05").gameObject;
            // The prop is hidden while in the contest.
            Assert.False(prop.activeSelf);
            PlayToPhotos(ContestStageID.OOTD, false);
            var photo = Data.playerPhotoDict[2];
            Click("Back");
            Assert.Equal(TallenorSceneID.Map, Scene);
            // Leaving destroys the photo textures and the prop, and empties the photo slots.
            Assert.True(photo == null && prop == null && Data.playerPhotoDict.Count == 0);
            Assert.Equal(ContestStep.None, Data.currentStep);
        }

        [Fact]
        public void DebugKeysSaveScreenshots()
        {
            Enter();
            // A and B are each held for one frame.
            foreach (var key in new[] { KeyCode.A, KeyCode.B })
            {
                Input.SetKey(key, true);
                EngineLoop.Step();
                Input.SetKey(key, false);
            }
            // One screenshot is written to persistent data and one to the temporary cache.
            Assert.Single(Directory.GetFiles(Application.persistentDataPath, "file_*.png"));
            Assert.Single(Directory.GetFiles(Application.temporaryCachePath, "*.png"));
        }
    }
}
