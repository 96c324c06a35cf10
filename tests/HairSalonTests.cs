/*
 * Checks the hair salon scene through the HairScene helpers, which enter the scene, drive each
 * step, drag tools, tap buttons and look up objects. The washing steps run shampoo, shower and
 * dryer in that order before the styling panel opens. Role and HairTexture read the current role
 * and the texture on a worn hair item, so style and dye results can be compared pixel by pixel.
 * The tests cover the purchase lock, the sliding tool panel, each tool, dyeing, the finger hint,
 * and leaving with or without changes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class HairSalonTests
    {
        private static TallenorRoleEntity Role
        {
            get { return World.Get<TallenorRoleControl>().CurRole; }
        }

        private static Texture2D HairTexture(string id)
        {
            // Takes _MainTex from the first renderer of the worn item and casts it to Texture2D.
            return (Texture2D)Role.Dress.GetDressItem(id).ItemRenderers[0].material.GetTexture("_MainTex");
        }

        [Fact]
        public void SalonOpensOnPurchaseWithTheCharacterPreparedAndItsIdlePoses()
        {
            // Entered with false, the salon waits behind its lock popup for the HairSalon product.
            HairScene.Enter(false);
            Assert.Equal(TallenorStoreID.HairSalon, TallenorMainController.Instance.SceneLockStoreID);
            ((BillingService)World.Get<IBillingService>()).TestSetPurchased("HairSalon");
            World.CloseSceneLockPopup();
            EngineLoop.Step();
            Assert.Equal(TallenorSceneID.Hairsalon, World.Get<GameGlobalData>().CurSceneID);
            Assert.Equal(new[] { "girl_hair_001_001" }, Role.Dress.GetDressIdsByCategory("hair"));
            // The prepared character has a particle system under the head bone, and the head's
            // MeshCollider is the one the salon role control uses.
            Assert.NotNull(Role.Body.GetBone(TallenorRoleBoneID.Head).GetComponentInChildren<ParticleSystem>());
            Assert.Same(Role.Body.GetRenderer(TallenorRoleRendererID.Head).GetComponent<MeshCollider>(), HairScene.Role.HeadCollider);
            Assert.NotNull(HairScene.Role.BodyCollider);

            // Nine idle animations in a row: positions 0, 3 and 6 are poses, each followed by two
            // standbys, and neighbouring poses differ.
            var poses = Enumerable.Range(0, 9).Select(i => Role.Animation.SceneAnimData.GetNextAnimData().AnimName).ToArray();
            for (int i = 0; i < 9; i += 3)
            {
                Assert.NotEqual("salon_standby", poses[i]);
                Assert.Equal(new[] { "salon_standby", "salon_standby" }, poses.Skip(i + 1).Take(2));
            }
            Assert.True(poses[0] != poses[3] && poses[3] != poses[6]);
        }

        [Fact]
        public void EachFinishedStepSlidesThePanelToTheNextToolsAndLastShowsTheStylingPanel()
        {
            HairScene.Enter();
            var all = HairScene.Get("AllItem");
            World.Get<HairSalonPlayCompletePSSignal>().Dispatch(HairsalonCategory.Shampoo);
            World.Get<HairSalonToNextStepSignal>().Dispatch(HairsalonCategory.Shampoo);
            // Half a second after the step ends the panel is down at -300 behind the mask; after
            // 1.1 s in all it is back at -6 with the shower tools in place of the shampoo.
            EngineLoop.Run(0.5f);
            Assert.Equal(-300f, all.localPosition.y, 1);
            Assert.True(all.Find("Mask").gameObject.activeSelf);
            EngineLoop.Run(0.6f);
            Assert.Equal(-6f, all.localPosition.y, 1);
            Assert.False(all.Find("Mask").gameObject.activeSelf);
            Assert.False(all.Find("Shampoo").gameObject.activeSelf);
            Assert.True(all.Find("Shower").gameObject.activeSelf);
            Assert.Contains(HairsalonCategory.Shampoo, HairSalonData.Instance.completeStepList);
            // The hair renderer stays hidden while the hair is being washed.
            Assert.False(HairScene.Role.HairRenderer.gameObject.activeSelf);

            HairScene.Next(HairsalonCategory.Shampoo);
            Assert.Equal(2, HairScene.Get("HairRoot").GetComponentsInChildren<HairMoveAnimationControl>().Length);
            HairScene.Next(HairsalonCategory.Shower);
            Assert.True(all.Find("Direr").gameObject.activeSelf);
            // After the dryer the styling panel appears, the hair is shown again, the camera moves
            // to x 0.099 and the tool panel goes down to -300.
            HairScene.Next(HairsalonCategory.Direr);
            Assert.True(HairScene.Find<HairSalonUIControl>() != null);
            Assert.True(HairScene.Role.HairRenderer.gameObject.activeSelf);
            Assert.Equal(0.099f, Camera.main.transform.localPosition.x, 3);
            Assert.Equal(-300f, all.localPosition.y, 1);
        }

        [Fact]
        public void ShampooRubsFoamInAfterThreeTenthsOfASecondOnEachItem()
        {
            HairScene.Enter();
            var shampoo = HairScene.Find<HairSalonShampooView>();
            var items = HairScene.Items;
            // 0.2 s over one item is not enough to show foam; 0.4 s over every item shows foam on
            // each.
            HairScene.Drag(shampoo, 0.2f, items[0].transform);
            Assert.False(items[0].hasShowPao);
            HairScene.Drag(shampoo, 0.4f, items.Select(item => item.transform).ToArray());
            Assert.All(items, item => Assert.True(item.hasShowPao));
            // After the foam the shampoo step finishes: count 3 and the shower tools shown.
            EngineLoop.Run(2.2f);
            Assert.Equal(3, HairSalonData.Instance.shampooCount);
            Assert.True(HairScene.Get("AllItem/Shower").gameObject.activeSelf);
        }

        [Fact]
        public void ShowerRinsesTheFoamAndLeavesDripsThatFall()
        {
            HairScene.Enter();
            HairScene.Next(HairsalonCategory.Shampoo);
            var items = HairScene.Items;
            HairScene.Drag(HairScene.Find<HairSalonShowerView>(), 0.4f, items.Select(item => item.transform).ToArray());
            // After rinsing, the foam on every item is gone and the dryer tools appear; each
            // item's water then leaves a drip that ends below zero after 2.4 s more.
            EngineLoop.Run(1.6f);
            Assert.All(items, item => Assert.False(item.m_pao.gameObject.activeSelf));
            Assert.True(HairScene.Get("AllItem/Direr").gameObject.activeSelf);
            var drops = items.Select(item => item.m_water.GetComponentInChildren<HairSalonDropWaterControl>()).ToArray();
            Assert.All(drops, drop => Assert.NotNull(drop));
            EngineLoop.Run(2.4f);
            Assert.All(drops, drop => Assert.True(drop.imgRect.anchoredPosition.y < 0f));
        }

        [Fact]
        public void DryingFadesTheWaterAndTheWetHairThenTheMirrorPoseAndThePanelCome()
        {
            HairScene.Enter();
            HairScene.Next(HairsalonCategory.Shampoo);
            HairScene.Next(HairsalonCategory.Shower);
            var played = new List<string>();
            Role.Animation.m_OnPlayAnimation = data => played.Add(data.AnimName);
            var direr = HairScene.Find<HairSalonDirerView>();
            var blow = HairScene.Get("HairRoot").GetComponentInChildren<HairMoveAnimationControl>().m_animation;
            direr.OnBeginDrag(new PointerEventData(null));
            EngineLoop.Run(0.3f);
            // A second finger on the dryer leaves the blow running: it loops once its start is over.
            direr.OnBeginDrag(new PointerEventData(null));
            EngineLoop.Run(0.3f);
            Assert.True(blow.IsPlaying("blow_loop"));
            direr.OnEndDrag(null);
            var items = HairScene.Items.Take(2).ToArray();
            // Drying two of the three items hides their water and fades the first two wet-hair
            // layers to 0 while the third stays at 1, and the mirror pose has not played yet.
            HairScene.Drag(HairScene.Find<HairSalonDirerView>(), 0.9f, items.Select(item => item.transform).ToArray());
            EngineLoop.Run(1.1f);
            Assert.All(items, item => Assert.False(item.m_water.gameObject.activeSelf));
            var wet = HairScene.Role.HeadWater;
            Assert.Equal(0f, wet.s16.material.color.a);
            Assert.Equal(0f, wet.s17.material.color.a);
            Assert.Equal(1f, wet.s18.material.color.a);
            Assert.DoesNotContain("salon_mirror", played);

            // Drying the last item finishes the step: the mirror pose plays last and the styling
            // panel opens.
            HairScene.Drag(HairScene.Find<HairSalonDirerView>(), 0.9f, HairScene.Items[2].transform);
            EngineLoop.Run(2.1f);
            Assert.Equal("salon_mirror", played.Last());
            Assert.True(HairScene.Find<HairSalonUIControl>() != null);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void StylingPanelPutsOnAStyleAndDyesItByDrag()
        {
            HairScene.Enter();
            var panel = HairScene.ShowPanel().transform;
            var grid = panel.Find("Grid");
            // The grid lists styles 1 to 8, and tapping style 3 puts on girl_hair_003_001 and sets
            // the hair_updated flag.
            Assert.Equal(Enumerable.Range(1, 8).Select(i => i.ToString()), grid.Cast<Transform>().Select(t => t.name));
            HairScene.Tap(grid.Find("3"));
            Assert.Equal(new[] { "girl_hair_003_001" }, Role.Dress.GetDressIdsByCategory("hair"));
            Assert.True(HairScene.Role.hair_updated);

            HairScene.Tap(panel.Find("ColorTab"));
            // The colour tab refills the same grid with colour ids in their sort order and shows
            // the painting hand guide.
            Assert.Equal(HairsalonCategory.HairColor.GetSortArray().Select(i => i.ToString()), grid.Cast<Transform>().Select(t => t.name));
            Assert.True(panel.Find("PaintGuide/Hand").gameObject.activeSelf);
            HairScene.Tap(grid.Find("2"));
            // One press and release over the hair paints with colour 2: the pixel at 96,96 becomes
            // strongly red while the one at 5,5 keeps its grey 128.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0.5f, 0.5f, 0f));
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
            var texture = HairTexture("girl_hair_003_001");
            Color32 dyed = texture.GetPixel(96, 96), untouched = texture.GetPixel(5, 5);
            Assert.True(dyed.r > 200 && dyed.g < 60 && dyed.b < 10, dyed.ToString());
            Assert.Equal(new Color32(128, 128, 128, 255), untouched);
        }

        [Fact]
        public void CombWorksForOneSecondOverTheHair()
        {
            HairScene.Enter();
            var comb = HairScene.Find<HairSalonCombView>();
            var area = HairScene.Get("CombArea");
            // 0.6 s over the hair leaves the comb usable; the 0.3 s over the panel moves no icon,
            // and another 0.5 s over the hair, 1.1 s in all, ends the comb.
            HairScene.Drag(comb, 0.6f, area);
            Assert.True((bool)comb.Read("isCanDrag"));
            Assert.Equal(Vector3.zero, HairScene.Get("AllItem/Icon").localPosition);
            HairScene.Drag(comb, 0.3f, HairScene.Get("AllItem"));
            HairScene.Drag(comb, 0.5f, area);
            Assert.False((bool)comb.Read("isCanDrag"));
        }

        [Fact]
        public void FingerHintShowsTheStepAndComesBackFiveSecondsAfterAnUnfinishedDrag()
        {
            HairScene.Enter();
            var finger = HairScene.Get("Hint").GetChild(0);
            Assert.True(finger.gameObject.activeSelf);
            // A short drag that does not finish the step hides the finger; it is still hidden at
            // 4.8 s and back at 5.1 s.
            HairScene.Drag(HairScene.Find<HairSalonShampooView>(), 0.1f, HairScene.Get("GuideEnd"));
            Assert.False(finger.gameObject.activeSelf);
            EngineLoop.Run(4.8f);
            Assert.False(finger.gameObject.activeSelf);
            EngineLoop.Run(0.3f);
            Assert.True(finger.gameObject.activeSelf);
        }

        [Fact]
        public void LeavingUnchangedPutsTheOriginalHairBack()
        {
            HairScene.Enter();
            // The original texture is read from a private field so the same object can be expected
            // back after leaving.
            var original = HairScene.Role.Read("m_OriginTexture");
            HairScene.Tap(HairScene.Get("Back"));
            // Leaving without changes restores hair 002 and its texture, writes no hair file,
            // leaves the styling state untouched and removes the head's MeshCollider.
            Assert.Equal(new[] { "girl_hair_002_001" }, Role.Dress.GetDressIdsByCategory("hair"));
            Assert.Same(original, HairTexture("girl_hair_002_001"));
            Assert.False(File.Exists(CCShot.GetTexturePersistentDataPath("hairsalon_hair")));
            Assert.False(World.Get<GameGLDControl>().StateUnit.IsStylingStateChanged(GameGLDStylingStateType.HairStyle));
            Assert.Null(Role.Body.GetRenderer(TallenorRoleRendererID.Head).GetComponent<MeshCollider>());
        }

        [Fact]
        public void LeavingARestyledSalonSavesTheHairForOtherScenes()
        {
            HairScene.Enter();
            var grid = HairScene.ShowPanel().transform.Find("Grid");
            HairScene.Tap(grid.Find("4"));
            var texture = HairTexture("girl_hair_004_001");
            // The red pixel marks this texture, so the reload later can be shown to bring back the
            // saved image and not a fresh one.
            texture.SetPixel(0, 0, Color.red);
            HairScene.Tap(HairScene.Get("Back"));
            Assert.Equal(TallenorSceneID.Map, World.Get<GameGlobalData>().CurSceneID);
            Assert.Equal("girl_hair_004_001", PlayerPrefs.GetString("hairsalon_hair_id"));
            Assert.True(World.Get<GameGLDControl>().StateUnit.IsStylingStateChanged(GameGLDStylingStateType.HairStyle));

            // The hair's texture is replaced with solid black before LoadHair, so matching pixels
            // can only come from the saved copy.
            Role.Dress.GetDressItem("girl_hair_004_001").ItemRenderers[0].material.SetTexture("_MainTex", HairScene.Solid(new Color32(0, 0, 0, 255)));
            HairSalonRoleControl.LoadHair(Role);
            Assert.Equal(texture.GetPixels32(), HairTexture("girl_hair_004_001").GetPixels32());
        }

        [Fact]
        public void RandomHairIsPutOnAndDyedAllOver()
        {
            HairScene.Enter();
            // Style 5 with colour 2 dyes every pixel of the hair, not only part of it.
            HairPaintTool.SetHair(Role, 5, 2);
            var pixels = HairTexture("girl_hair_005_001").GetPixels32();
            Assert.All(pixels, p => Assert.True(p.r > 200 && p.b < 10, p.ToString()));
        }
    }
}
