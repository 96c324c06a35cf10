/*
 * xUnit tests of the makeup scene. Each test builds a fresh MakeupScene, and some build a second
 * one. They tap tabs and items, paint by dragging over head UVs, feed touches or dispatch signals,
 * then check head and layer texels, renderer textures, selection markers, saved counters, gold,
 * played animations and the current scene. Paint textures registered before a stroke are solid Red
 * or Blue, so painted texels stand out from Skin. Small static helpers read the styling state, the
 * video service, grid contents and head pixels.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ZenmeNia;
using static Game.Tests.MakeupScene;

namespace Game.Tests
{
    public class MakeupTests
    {
        private static readonly Color32 Red = new Color32(255, 0, 0, 255), Blue = new Color32(0, 0, 255, 255);

        private static GameGLDStylingStateData Styling
        {
            get { return World.Get<GameGLDStateModel>().StylingState; }
        }

        private static RewardedVideoService Videos
        {
            get { return (RewardedVideoService)World.Get<IRewardedVideoService>(); }
        }

        private static string[] Names<T>(GameObject grid) where T : Component
        {
            // GetComponentsInChildren skips inactive objects by default and keeps hierarchy order,
            // so this lists the shown buttons in grid order.
            return grid.GetComponentsInChildren<T>().Select(b => b.name).ToArray();
        }

        private static string[] Ten(string category)
        {
            // For example, "Cheek" gives "Cheek_001" through "Cheek_010", with D3 padding the
            // index to three digits.
            return Enumerable.Range(1, 10).Select(i => string.Format("{0}_{1:D3}", category, i)).ToArray();
        }

        private static Texture Brow
        {
            // Null until an eyebrow texture is applied, as the locked-item test asserts.
            get { return Mat(TallenorRoleRendererID.Eyebrow).mainTexture; }
        }

        private static Color32[] HeadPixels()
        {
            // Unity returns the texels row by row from the bottom, so for the 128-wide head texel
            // i is at column i % 128 and row i / 128.
            return ((Texture2D)Mat(TallenorRoleRendererID.Head).mainTexture).GetPixels32();
        }

        private static bool Selected(MakeupScene scene, string item)
        {
            return scene.Items.transform.Find(item + "/Select").gameObject.activeSelf;
        }

        private static void Complete()
        {
            // Each call adds a Complete button to a canvas and clicks it, then runs 0.5 for the
            // scene change.
            World.Canvas().AddComponent<TallenorUINormalButton>().Set("m_ButtonID", TallenorUIButtonID.Common_Complete).OnPointerClick(new PointerEventData(null));
            EngineLoop.Run(0.5f);
        }

        [Fact]
        public void EnteringResetsTheFaceTexturesAndBuildsTheTabsAndTheFirstTabsItems()
        {
            var scene = new MakeupScene();

            Assert.Equal(Skin, Pixel("_MainTex", 0.5f, 0.5f));
            Assert.False(Role.transform.Find("glasses").gameObject.activeSelf);
            Assert.Equal("Makeup_animator", Role.Animation.animator.runtimeAnimatorController.name);
            Assert.Equal(new[] { "Eyeshadow", "Eyebrow", "Eyeline", "Eyelash", "Eyecolor", "Cheek", "Lipgloss", "Lipstick", "Painting" }, Names<MakeupCategoryButton>(scene.Categories));
            Assert.Equal(Ten("Eyeshadow"), Names<MakeupItemButton>(scene.Items));
            Assert.Single(scene.Items.GetComponentsInChildren<MakeupClearButton>());
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void IdleFacePlaysThreeStandbysThenAnyOfTheFourPoses()
        {
            var scene = new MakeupScene();
            // Waits for six played names, or until 60 has passed.
            EngineLoop.RunUntil(() => scene.Played.Count >= 6, 60f);
            var poses = new[] { "face_expression02", "face_sing", "face_happylook", "face_nod" };
            Assert.Equal(new[] { "face_eyes_close", "face_standby", "face_standby", "face_standby" }, scene.Played.Take(4));
            Assert.Contains(scene.Played[4], poses);
            Assert.Equal("face_standby", scene.Played[5]);

            var data = (MakeupAnimationData)Role.Animation.SceneAnimData;
            // 400 draws must include all four poses. Intersect and the sort put them in the poses
            // array's order so the comparison holds whatever order they came in.
            Assert.Equal(poses, Enumerable.Range(0, 400).Select(i => data.GetNextAnimData().AnimName).Intersect(poses).OrderBy(p => System.Array.IndexOf(poses, p)));
            data.SetEnableSwitch(false);
            Assert.All(Enumerable.Range(0, 8), i => Assert.Equal("face_standby", data.GetNextAnimData().AnimName));
        }

        [Fact]
        public void PickingATabRebuildsTheItemsAndTurnsTheRoleToTheCamera()
        {
            var scene = new MakeupScene();
            // Turns the role away from the camera so the tab tap has a turn to undo.
            Role.transform.eulerAngles = new Vector3(0f, 90f, 0f);
            scene.Tap(scene.Categories, "Cheek");

            Assert.Equal(Ten("Cheek"), Names<MakeupItemButton>(scene.Items));
            Assert.Equal("common_category_btn_focus", scene.Categories.transform.Find("Cheek/BG").GetComponent<UnityEngine.UI.Image>().sprite.name);
            // The expected yaw points from the origin toward the camera on the ground plane:
            // atan2(-0.06, 0.81) is about -4.2 degrees. The assertion rounds the difference to one
            // decimal place.
            var toCamera = Quaternion.LookRotation(Vector3.Scale(Camera.main.transform.position, new Vector3(1f, 0f, 1f))).eulerAngles.y;
            Assert.Equal(0f, Mathf.DeltaAngle(toCamera, Role.transform.eulerAngles.y), 1);
            Assert.Equal(0.81f, Camera.main.transform.position.z, 2);
        }

        [Fact]
        public void LockedItemAndTabOpenOnlyAfterAWatchedVideo()
        {
            var scene = new MakeupScene();
            scene.Tap(scene.Categories, "Eyebrow");
            scene.Tap(scene.Items, "Eyebrow_002");
            Assert.True(Videos.IsShowing);
            // Tapping the locked Eyebrow_002 only starts a video; no brow texture is set yet.
            Assert.Null(Brow);

            Videos.TestComplete(true);
            EngineLoop.Run(1f);
            Assert.Equal("eyebrow_002", Brow.name);
            Assert.Contains(GameGLDContestPlaceChanceType.UsingRV, Styling.ContestPlaceChances);

            // In group B, tapping the Eyeline tab starts a video and leaves the Eyeshadow items
            // listed.
            scene = new MakeupScene(GPType.Test_B);
            scene.Tap(scene.Categories, "Eyeline");
            Assert.True(Videos.IsShowing);
            Assert.StartsWith("Eyeshadow", Names<MakeupItemButton>(scene.Items)[0]);
        }

        [Fact]
        public void TappingAnEyebrowSwapsItKeepsTheSelectionAndPaysTheFifthLookOnce()
        {
            var scene = new MakeupScene();
            var gold = World.Get<GameGLDControl>().RoleProfileUnit;
            var start = gold.MainRoleCurrencyAmount;
            // A count of 4 before the look means this look is the fifth.
            World.Get<GameRecordStateModel>().SetData("MakeupArtist_Count", 4);
            scene.Tap(scene.Categories, "Eyebrow");
            Assert.True(Selected(scene, "Eyebrow_001"));

            scene.Tap(scene.Items, "Eyebrow_004");
            // The second tap on the same item must not pay again: gold rises by 50 once and the
            // count ends at 5, not 6. Eyebrow_004 is stored as the zero-based texture index 3.
            scene.Tap(scene.Items, "Eyebrow_004");

            Assert.Equal("eyebrow_004", Brow.name);
            Assert.Equal(3, MakeupRoleData.Instance.GetTextureIndex(TallenorMakeupCategory.Eyebrow));
            Assert.True(Selected(scene, "Eyebrow_004"));
            Assert.False(Selected(scene, "Eyebrow_001"));
            Assert.Equal(start + 50, gold.MainRoleCurrencyAmount);
            Assert.Equal(5, World.Get<GameRecordStateModel>().GetInt("MakeupArtist_Count"));
        }

        [Fact]
        public void DragPaintsTheItemIntoItsLayerOnlyWhereTheBrushWentAndAStrokeOffTheFaceEarnsNothing()
        {
            var scene = new MakeupScene();
            scene.Tap(scene.Categories, "Cheek");
            Resources.Register("texture/cheek/cheek_001", Fill(16, Red));
            var before = HeadPixels();
            // UV (5, 0.5) lies off the head quad, so no texel changes and no look is counted.
            scene.Paint("Cheek_001", new Vector2(5f, 0.5f));
            Assert.Equal(before, HeadPixels());
            Assert.Equal(0, World.Get<GameRecordStateModel>().GetInt("MakeupArtist_Count"));

            scene.Paint("Cheek_001", new Vector2(0.3f, 0.5f), new Vector2(0.6f, 0.5f));

            // The brush is 32 texels wide; the stroke runs from texel 38 to 77 on row 64.
            var after = HeadPixels();
            for (int i = 0; i < after.Length; i++)
            {
                // y is the distance from row 64. Texels in the inner box must be Red and texels
                // outside the outer box must be unchanged. The margin of about 3 texels between
                // the boxes is left unchecked, so edge rounding of the brush does not matter.
                float x = i % 128, y = Mathf.Abs(i / 128 - 64);
                if (x >= 24 && x <= 91 && y <= 14) Assert.Equal(Red, after[i]);
                if (x < 21 || x > 94 || y > 17) Assert.Equal(before[i], after[i]);
            }
            Assert.Equal(default(Color32), Pixel("_LayerTex1", 0.45f, 0.5f));
            Assert.Equal(default(Color32), Pixel("_LayerTex2", 0.45f, 0.5f));
            // Cheek_001 is counted under item index 0.
            Assert.Equal(1, World.Get<GameRecordStateModel>().GetInt("MakeupArtist_Item_Cheek_0"));
        }

        [Fact]
        public void ClearToolOverTheCheekEmptiesTheCheekPaint()
        {
            var scene = new MakeupScene();
            scene.Tap(scene.Categories, "Cheek");
            Resources.Register("texture/cheek/cheek_001", Fill(16, Red));
            // (0.25, 0.4) on the 128-wide head is texel (32, 51).
            scene.Paint("Cheek_001", new Vector2(0.25f, 0.4f));
            Assert.Equal(Red, Pixel("_MainTex", 0.25f, 0.4f));

            Drag(scene.Items.GetComponentInChildren<MakeupClearButton>(), new Vector2(0.25f, 0.4f));

            Assert.Equal(Skin, Pixel("_MainTex", 0.25f, 0.4f));
            // Clearing paint does not clear the item selection.
            Assert.True(Selected(scene, "Cheek_001"));
        }

        [Fact]
        public void DragTurnsTheRoleUnlessItStartsOnTheUiAndPinchZoomsWithinRange()
        {
            new MakeupScene();
            var role = Role.transform;
            var yaw = role.eulerAngles.y;
            // A start at x 900 is over the UI area, so the role does not turn.
            Fingers(new Vector2(900f, 384f));
            Assert.Equal(yaw, role.eulerAngles.y, 2);
            // Six moves of 20 pixels are 120 pixels, of which 100 lie past the threshold: 100
            // times half a degree is 50 degrees, turned in the negative direction.
            Fingers(new Vector2(200f, 384f));
            // The first 20 pixels start the drag; each further one turns half a degree.
            Assert.Equal(-50f, Mathf.DeltaAngle(yaw, role.eulerAngles.y), 0);

            // Two fingers spreading by 40 pixels a frame move the camera from z 0.81 to between
            // 0.51 and 0.8 while its height stays at 1.57.
            Fingers(new Vector2(400f, 384f), new Vector2(600f, 384f));
            Assert.InRange(Camera.main.transform.position.z, 0.51f, 0.8f);
            Assert.Equal(1.57f, Camera.main.transform.position.y, 3);
        }

        /// <summary>
        /// Fingers down, moved 20 pixels a frame for 6 frames (one finger right, two apart), up.
        /// </summary>
        private static void Fingers(params Vector2[] from)
        {
            // Frames 0 to 6 offset each finger by 20 times the frame index, so the last frame is
            // 120 pixels from the start. The mouse stays at the first start point.
            for (int i = 0; i <= 6; i++)
            {
                Input.mousePosition = from[0];
                Input.SetTouches(from.Select((p, f) => World.Finger(f, p.x + (from.Length == 1 || f == 1 ? 20f : -20f) * i, p.y)).ToArray());
                EngineLoop.Step();
            }
            // Clearing the touches and stepping once lets the scene see the fingers lift.
            Input.SetTouches();
            EngineLoop.Step();
        }

        [Fact]
        public void HintsShowTheIdleHandTheMarkerAndTheFingerUntilPaintingStarts()
        {
            var scene = new MakeupScene();
            EngineLoop.Run(0.5f);
            Assert.True(scene.Shown("guide/hand_drag"));
            // Any touch hides the idle hand.
            Input.SetTouches(World.Finger(0, 100f, 100f));
            EngineLoop.Step();
            Input.SetTouches();
            Assert.False(scene.Shown("guide/hand_drag"));

            var item = scene.Item<MakeupItemButton>("Eyeshadow_001");
            item.OnBeginDrag(new PointerEventData(null) { delta = Vector2.right });
            EngineLoop.Run(0.4f);
            var marker = scene.Markers.transform.Find("m_EyeShadow").gameObject;
            Assert.True(marker.activeSelf);
            Assert.True(scene.Shown("guide/hand_finger"));
            // The finger hand hides as soon as the item is dragged over the face. The marker stays
            // on until the 2 run.
            item.OnDrag(new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(Face(0.5f, 0.7f)) });
            Assert.False(scene.Shown("guide/hand_finger"));
            EngineLoop.Run(2f);
            Assert.False(marker.activeSelf);
        }

        [Fact]
        public void CompleteMarksTheMakeupDoneOrGoesToTheContestWhenItIsReady()
        {
            var scene = new MakeupScene();
            scene.Tap(scene.Categories, "Eyebrow");
            scene.Tap(scene.Items, "Eyebrow_004");
            // Outside a contest, Complete marks makeup as changed and returns to the map.
            Complete();
            Assert.True(Styling.StylingStates[GameGLDStylingStateType.Makeup].Changed);
            Assert.Equal(TallenorSceneID.Map, World.Get<GameGlobalData>().CurSceneID);

            new MakeupScene();
            ContestScene.Register();
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            EngineLoop.Run(0.5f);
            // Selecting the OOTD stage and clicking Makeup enters makeup in the contest's ready
            // state. There, Complete returns to the contest without marking makeup as changed.
            ContestScene.Data.signalSelectStage.Dispatch(ContestScene.Data.getStageInfoByID(ContestStageID.OOTD));
            ContestScene.Click("Makeup");
            EngineLoop.Run(1.5f);
            Assert.True(ContestData.InReady);
            Complete();
            Assert.Equal(TallenorSceneID.Contest, World.Get<GameGlobalData>().CurSceneID);
            Assert.False(World.Get<GameGLDControl>().StateUnit.IsStylingStateChanged(GameGLDStylingStateType.Makeup));
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void EyelineLiesOverEyeshadowAndClearingOneKeepsTheOther()
        {
            var scene = new MakeupScene();
            Resources.Register("texture/eyeline/eyeline_001", Fill(16, Blue));
            Resources.Register("texture/eyeshadow/eyeshadow_001", Fill(16, Red));
            scene.Tap(scene.Categories, "Eyeline");
            scene.Paint("Eyeline_001", new Vector2(0.5f, 0.7f));
            scene.Tap(scene.Categories, "Eyeshadow");
            // Eyeline at (0.5, 0.7) stays Blue under the Eyeshadow stroke that crosses it, so
            // eyeline lies above eyeshadow in layer 2.
            scene.Paint("Eyeshadow_001", new Vector2(0.5f, 0.7f), new Vector2(0.8f, 0.7f));
            Assert.Equal(Blue, Pixel("_LayerTex2", 0.5f, 0.7f));
            Assert.Equal(Red, Pixel("_LayerTex2", 0.8f, 0.7f));

            // Clearing eyeshadow removes only the Red texels. The Blue eyeline remains, and the
            // main texture at that point is still Skin.
            World.Get<MakeupClearSignal>().Dispatch(TallenorMakeupCategory.Eyeshadow);

            Assert.Equal(Blue, Pixel("_LayerTex2", 0.5f, 0.7f));
            Assert.Equal(default(Color32), Pixel("_LayerTex2", 0.8f, 0.7f));
            Assert.Equal(Skin, Pixel("_MainTex", 0.5f, 0.7f));
        }
    }
}
