/*
 * Checks the sound button, the age gate, the age picker's drag handling, local notifications and
 * the debug skip popup, each after World.Start. Handlers are called directly with new pointer
 * data, and results are read from the services World.Get returns and from EngineLoop's error log.
 */
using System;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class ServiceTests
    {
        private static PointerEventData Pointer()
        {
            // A new event object is made for each call, tied to the current EventSystem.
            return new PointerEventData(EventSystem.current);
        }

        [Fact]
        public void SoundButtonTurnsSoundOffAndOnWithItsIcon()
        {
            World.Start();
            var on = Resources.Load<Sprite>("ui/sound_on");
            var off = Resources.Load<Sprite>("ui/sound_off");
            var button = World.Canvas().Child("Sound", typeof(Image)).AddComponent<GameScoundButton>()
                .Set("OnSprite", on)
                .Set("OffSprite", off);
            // One frame lets the button start; sound is on at that point, so the on sprite is
            // expected.
            EngineLoop.Step();
            var icon = button.GetComponent<Image>();
            Assert.Same(on, icon.sprite);

            // Each click flips TallenorAudio.IsOn and swaps the icon to match; once sound is back
            // on, the map music is expected to play on the TallenorAudio object.
            button.OnPointerClick(Pointer());
            Assert.False(TallenorAudio.IsOn);
            Assert.Same(off, icon.sprite);
            button.OnPointerClick(Pointer());
            Assert.True(TallenorAudio.IsOn);
            Assert.Same(on, icon.sprite);
            var music = GameObject.Find("TallenorAudio").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal("outfit_of_the_day_cover_map_music", music.clip.name);
        }

        [Fact]
        public void FirstStartAsksTheAgeAndOverTwelveSignsInAtThisAndEveryLaterStart()
        {
            World.Start(answerAgeGate: false);
            var popups = TallenorMainController.Instance.popManager;
            // With answerAgeGate false the age popup stays open; the second picker inside it is
            // clicked to answer.
            popups.Top.Parent.GetComponentsInChildren<GameAgeGateDragView>()[1].OnPointerClick(Pointer());
            EngineLoop.Step();
            Assert.Equal(0, popups.Count);
            Assert.Equal(1, ((SocialService)World.Get<ISocialService>()).InitCount);
            // The error log is expected to hold exactly these three lines, in this order, from the
            // social sign-in.
            Assert.Equal(new[] { "Initialize social service", "SocialService.Init", "onAuthenticateEvent False" }, EngineLoop.ErrorLog);

            // Resetting the engine and adding a new main controller acts as a later start: no age
            // popup opens, the new social service is set up once, and leaderboard scores reach it
            // by name.
            EngineLoop.Reset();
            new GameObject("MainController").AddComponent<TallenorMainController>();
            EngineLoop.Step();
            var social = (SocialService)World.Get<ISocialService>();
            Assert.Equal(0, TallenorMainController.Instance.popManager.Count);
            Assert.Equal(1, social.InitCount);
            TallenorGcGpgsService.Instance.SetLeaderboardScoreByName("best_look", 7);
            Assert.Equal(7, social.Scores["best_look"]);
        }

        [Fact]
        public void AgePickerSwallowsTheClickThatEndsADrag()
        {
            World.Start();
            var picker = World.Canvas().Child("Age18").AddComponent<GameAgeGateDragView>();
            var clicks = 0;
            picker.onClickSignal.AddListener(go => clicks++);
            // The click that follows the end of a drag is swallowed, so the count stays 0; the
            // next click counts.
            picker.OnBeginDrag(Pointer());
            picker.OnEndDrag(Pointer());
            picker.OnPointerClick(Pointer());
            Assert.Equal(0, clicks);
            picker.OnPointerClick(Pointer());
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void NotificationsAreScheduledForTheRunningTimers()
        {
            World.Start();
            var timers = World.Get<GameGLDControl>().TimerUnit;
            timers.StartTimer(GameGLDTimerID.DailyGift, true);
            timers.StartTimer(GameGLDTimerID.ContestStageVIP, true);
            // One notification is scheduled per running timer, at that timer's target time;
            // DailyGift's comes first with its message.
            TallenorMainController.PluginManager.RegisterNotifications();
            var scheduled = World.Get<LocalNotificationService>().Scheduled;
            Assert.Equal(2, scheduled.Count);
            Assert.Equal(timers.GetTimerData(GameGLDTimerID.DailyGift).TargetTime, scheduled[0].FireTime);
            Assert.Equal("Your daily bonus is waiting!", scheduled[0].Message);

            timers.FinishTimer(GameGLDTimerID.DailyGift, true);
            // The list fetched earlier is read again, so re-registering must update it in place;
            // Single fails unless exactly one entry, the VIP timer's, remains.
            TallenorMainController.PluginManager.RegisterNotifications();
            Assert.Equal(timers.GetTimerData(GameGLDTimerID.ContestStageVIP).TargetTime, scheduled.Single().FireTime);
        }

        [Fact]
        public void DebugSkipPopupAnswersAndCloses()
        {
            World.Start();
            World.Prefab("DebugSkipRVPopup", root =>
            {
                root.AddComponent<TallenorTweenShowOrHide>();
                root.AddComponent<GameDebugSkipRVPopup>()
                    .Set("m_Entity", root.GetComponent<TallenorTweenShowOrHide>())
                    .Set("m_YesButton", root.Child("Yes", typeof(Button)).GetComponent<Button>())
                    .Set("m_NoButton", root.Child("No", typeof(Button)).GetComponent<Button>());
            });
            var popups = TallenorMainController.Instance.popManager;
            // The popup is opened from RVConfigPopupAssetPath, which the test expects to yield the
            // prefab registered above; the search includes inactive children.
            var handle = popups.Add(new AppModalHandle(World.Get<GameGlobalData>().RVConfigPopupAssetPath, IModalMaskType.NonMasked), true, false);
            var popup = handle.Parent.GetComponentInChildren<GameDebugSkipRVPopup>(true);
            bool? answer = null;
            popup.onButtonClicked += yes => answer = yes;
            EngineLoop.Step();

            // Yes is pressed before No and the answer must still be true afterwards, and the popup
            // must be gone once half a second has passed.
            popup.transform.Find("Yes").GetComponent<Button>().onClick.Invoke();
            popup.transform.Find("No").GetComponent<Button>().onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.True(answer);
            Assert.Equal(0, popups.Count);
        }
    }
}
