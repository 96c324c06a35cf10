/*
 * Checks flying stars: stars made by a signal, one collected by dragging the pointer over it and
 * the rest by a collect signal, and the dressup progress bar that fills as the stars from putting
 * on a dress are tapped. StarPrefab registers a star with a collider so pointer hits can find it,
 * and Stars lists the stars under a root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class StarTests
    {
        private static void StarPrefab(string path)
        {
            World.Prefab(path, root =>
            {
                root.AddComponent<GameMoveStar>();
                // The collider gives the star a 40 by 40 area that the drag and the taps below
                // must hit.
                root.AddComponent<BoxCollider>().size = new Vector3(40, 40, 10);
            });
        }

        private static GameMoveStar[] Stars(GameObject root)
        {
            return root.GetComponentsInChildren<GameMoveStar>();
        }

        [Fact]
        public void DraggingOverACoinStarFliesItAndCollectTakesTheRest()
        {
            World.Start();
            StarPrefab("GoldAddStar");
            var canvas = World.Canvas();
            var title = canvas.Child("Title_Star");
            title.transform.localPosition = new Vector3(0, 300, 0);
            var starRoot = canvas.Child("StarTempRoot");
            var control = canvas.Child("Stars").AddComponent<GoldAddStarControl>()
                .Set("Title_Star", title)
                .Set("StarTempRoot", starRoot);
            EngineLoop.Step();
            var added = new List<int>();

            // Three stars share the value 10: the callback receives 3, 3 and 4, which sum to 10.
            World.Get<GoldCreateAddStarSignal>().Dispatch(3, 10, value => added.Add(value));
            EngineLoop.Run(1f);
            var stars = Stars(starRoot);
            Assert.Equal(3, stars.Length);

            // The pointer is pressed 60 pixels below the first star and moved up in steps of 10
            // until it reaches the star's centre, so the drag passes over it and exactly one
            // value, 3, arrives.
            var start = World.ScreenOf(stars[0].transform) + new Vector3(0, -60, 0);
            Input.mousePosition = start;
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            for (int x = 10; x <= 60; x += 10)
            {
                Input.mousePosition = start + new Vector3(0, x, 0);
                EngineLoop.Step();
            }
            Input.SetMouseButton(0, false);
            EngineLoop.Run(1f);
            Assert.Equal(new[] { 3 }, added);

            // The collect signal flies the two remaining stars, and the root is empty afterwards.
            World.Get<GameCollectStarSignal>().Dispatch();
            EngineLoop.Run(1f);
            added.Sort();
            Assert.Equal(new[] { 3, 3, 4 }, added);
            Assert.Equal(0, starRoot.transform.childCount);
        }

        [Fact]
        public void PuttingOnADressFillsTheProgressBarFromTheScenesConfigAndCompletesAtHundred()
        {
            var dressup = new DressupTests();
            GameProcessBarManager bar = null;
            // DressupTests.Enter builds the party scene; the build hook registers the star and
            // skill popup prefabs and makes the bar with its fields.
            dressup.Enter(TallenorSceneID.DressupParty, build: canvas =>
            {
                StarPrefab("processbar_movestar_dressup");
                World.Prefab("SkillLevelPopup");
                var slider = canvas.Child("Slider", typeof(Image)).GetComponent<Image>();
                bar = canvas.Child("ProcessBar").AddComponent<GameProcessBarManager>()
                    .Set("Title_Star", canvas.Child("Title_Star"))
                    .Set("slider", slider)
                    .Set("StarTempRoot", canvas.Child("StarTempRoot"))
                    .Set("processPar", canvas.Child("Particle", typeof(ParticleSystem)).GetComponent<ParticleSystem>())
                    .Set("effectSlider", canvas.Child("Effect", typeof(Image)).GetComponent<Image>());
            });
            var miniGame = World.Get<GameGLDControl>().MiniGameUnit;
            var config = miniGame.GetSceneProgressConfigData(TallenorSceneID.DressupParty);
            var starRoot = bar.transform.parent.Find("StarTempRoot").gameObject;
            var dress = dressup.m_ItemGrid.transform.Find("party_dress_001").GetComponent<TallenorUINormalButton>();

            var rounds = 0;
            // Each round waits 0.4 seconds per icon plus 0.1, taps every star, and expects the bar
            // at rounds times the target score, capped at 100; with a target of 30 it reads 30,
            // 60, 90, then 100.
            while (bar.StatusValue < 100)
            {
                // From the second round on, the dress is taken off to be put on again.
                if (rounds > 0)
                {
                    dress.OnPointerClick(null);
                }
                dress.OnPointerClick(null);
                EngineLoop.Run(config.GetIconCount(0) * 0.4f + 0.1f);
                Assert.Equal(config.GetIconCount(0), Stars(starRoot).Length);
                foreach (var star in Stars(starRoot))
                {
                    World.Tap(World.ScreenOf(star.transform));
                }
                EngineLoop.Run(1.5f);
                rounds++;
                Assert.Equal(System.Math.Min(100, rounds * config.GetTargetScore(0)), bar.StatusValue);
            }
            // At 100 the slider is full, the scene counts one finish, and the SkillLevelPopup
            // opens under the UI canvas.
            Assert.Equal(1f, bar.transform.parent.Find("Slider").GetComponent<Image>().fillAmount, 3);
            Assert.Equal(1, miniGame.GetSceneFinishCount(config.SceneType));
            Assert.NotNull(GameObject.FindWithTag("Canvas_UI").transform.Find("SkillLevelPopup"));
            Assert.Empty(EngineLoop.ErrorLog);
        }
    }
}
