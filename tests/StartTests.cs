/*
 * Tests the game's start-up and scene switching through the test harness: World.Start boots the
 * main controller, World.Get resolves bound instances, and EngineLoop.Step advances one frame.
 * Every test begins with World.Start. Some then switch scenes through
 * TallenorMainController.EnterScene or a button click and step the loop before checking the global
 * data, the active scene and the scene module. An empty EngineLoop.ErrorLog shows that no error
 * was logged along the way.
 */
using System;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBindsGlobalModulesAndEntersTheFirstScene()
        {
            // World.Start alone is expected to leave the game in the map scene, with no stepping
            // needed.
            World.Start();
            var globalData = World.Get<GameGlobalData>();
            // One object must answer for both the game's global data type and the base global data
            // type.
            Assert.Same(globalData, World.Get<TallenorGlobalData>());
            Assert.Equal("contest_guide", globalData.GetRoleConfigID(GameRoleID.Contest_guide));
            Assert.NotNull(World.Get<GameGLDControl>());
            Assert.NotNull(World.Get<GoldBuyItemSignal>());
            Assert.NotNull(World.Get<AsideShowSignal>());
            Assert.Equal(TallenorSceneID.Map, globalData.CurSceneID);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Equal(TallenorSceneID.Map, World.Get<TallenorSceneModuleBase>().Data.sceneId);
            // Start must leave the social service's init count at zero.
            Assert.Equal(0, ((TabTale.SocialService)World.Get<TabTale.ISocialService>()).InitCount);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void ASecondMainControllerChangesNothing()
        {
            // The controller returned by start is kept so it can be compared with the singleton
            // after the duplicate has had two frames to run its start-up.
            var controller = World.Start();
            var module = World.Get<TallenorSceneModuleBase>();
            var second = new GameObject("MainController").AddComponent<TallenorMainController>();
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Same(controller, TallenorMainController.Instance);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // duplicate was destroyed, not that a reference was cleared.
            Assert.True(second == null);
            // The duplicate must not rebind the scene module.
            Assert.Same(module, World.Get<TallenorSceneModuleBase>());
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void EnterSceneSwitchesTheSceneModuleAndClearsRewardedUnlocks()
        {
            World.Start();
            var globalData = World.Get<GameGlobalData>();
            var oldModule = World.Get<TallenorSceneModuleBase>();
            var dressState = World.Get<TallenorDressStateModel>();
            // Temporary unlocks are set both on the dress state model and on the button state
            // singleton, so one scene switch can be shown to clear both.
            dressState.TempUnlockItem("dress_01");
            ButtonStateData.Instance.TempUnlockItem("button_01");

            TallenorMainController.EnterScene(TallenorSceneID.Hairsalon);
            EngineLoop.Step();

            Assert.Equal(TallenorSceneID.Hairsalon, globalData.CurSceneID);
            // BackToSceneID records the scene that was left, here the map.
            Assert.Equal(TallenorSceneID.Map, globalData.BackToSceneID);
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            // The old module is destroyed, which shows through Unity's null comparison.
            Assert.True(oldModule == null);
            Assert.Equal(TallenorSceneID.Hairsalon, World.Get<TallenorSceneModuleBase>().Data.sceneId);
            Assert.False(dressState.IsItemTempUnlocked("dress_01"));
            Assert.False(ButtonStateData.Instance.IsItemTempUnlocked("button_01"));
        }

        [Fact]
        public void BackButtonReturnsToThePreviousSceneKeepingTheCharacter()
        {
            World.Start();
            ((TabTale.BillingService)World.Get<TabTale.IBillingService>()).TestSetPurchased("HairSalon");
            // The Hairsalon builder adds a generic scene base and a Back button bound to
            // Common_Back.
            SceneManager.RegisterScene("Hairsalon", () =>
            {
                new GameObject("SceneManager").AddComponent<GameGenericSceneBase>();
                World.Canvas().Child("Back").AddComponent<TallenorUINormalButton>().Set("m_ButtonID", TallenorUIButtonID.Common_Back);
            });
            TallenorMainController.EnterScene(TallenorSceneID.Hairsalon);
            EngineLoop.Step();
            EngineLoop.Step();
            // The role is read after two steps, once the scene has set it up.
            var role = World.Get<TallenorRoleControl>().CurRole;
            Assert.True(role.gameObject.activeInHierarchy);

            GameObject.Find("Back").GetComponent<TallenorUINormalButton>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            EngineLoop.Step();
            var globalData = World.Get<GameGlobalData>();
            Assert.Equal(TallenorSceneID.Map, globalData.CurSceneID);
            // Going back swaps the two IDs, so the salon becomes the scene to return to.
            Assert.Equal(TallenorSceneID.Hairsalon, globalData.BackToSceneID);
            // The role object survives the scene change but is deactivated.
            Assert.True(role != null);
            Assert.False(role.gameObject.activeSelf);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        /// <summary>
        /// Each row gives a group, a scene and whether that scene is locked; for example Test_B
        /// leaves the salon open while Normal locks it, and Normal leaves DressupUrban open.
        /// </summary>
        [Theory]
        [InlineData(GPType.Normal, TallenorSceneID.Hairsalon, true)]
        [InlineData(GPType.Test_A, TallenorSceneID.DressupMove, true)]
        [InlineData(GPType.Test_B, TallenorSceneID.Hairsalon, false)]
        [InlineData(GPType.Normal, TallenorSceneID.DressupUrban, false)]
        public void SceneLockFollowsTheGroupsProducts(GPType group, TallenorSceneID scene, bool locked)
        {
            World.Start();
            // The group is set on the record model before the lock is read, because the lock
            // depends on it.
            World.Get<TallenorGlobalRecordModel>().CurGPType = group;
            Assert.Equal(locked, World.Get<GameGlobalData>().IsSceneLock(scene));
        }
    }
}
