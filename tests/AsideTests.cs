/*
 * Tests the aside, a dialog that the show signal opens for an AsideType and the hide signal
 * closes, with game time advanced by EngineLoop.Run between steps. Every test first starts the
 * world and registers an Aside_Prefab built here, whose named children are the paths the tests
 * later find. The aside is always reached through GameGlobalData's asideControl, so after a hide
 * that removes it, a fresh read gives null. The checks cover the dialog's text and layout per
 * type, the guide role and camera after the show, and where the OK and shield buttons lead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class AsideTests
    {
        /// <summary>
        /// Starts the world, then registers the aside prefab into it. Every test here calls this
        /// before dispatching any signal.
        /// </summary>
        private void Setup()
        {
            World.Start();
            Prefab();
        }

        /// <summary>
        /// The aside's prefab: the dialog, the guide role's parent, the buttons and the cameras.
        /// </summary>
        internal static void Prefab()
        {
            // Each Set names an AsideControl field and gives it a child. The child names (Dialog,
            // RoleParent, btnOK, btnShield, CameraPlayer) are the paths the tests later look up.
            // The dialog's Text child is where the tests read the shown text.
            World.Prefab("Aside_Prefab", root =>
            {
                var dialog = root.Child("Dialog");
                root.AddComponent<AsideControl>()
                    .Set("m_RoleParent", root.Child("RoleParent").transform)
                    .Set("m_Dialog", dialog.transform)
                    .Set("m_btnShield", root.Child("btnShield", typeof(TallenorUINormalButton)).transform)
                    .Set("m_btnOK", root.Child("btnOK", typeof(TallenorUINormalButton)).transform)
                    .Set("CameraPlayer", root.Child("CameraPlayer", typeof(Camera)).GetComponent<Camera>())
                    .Set("CameraUI", root.Child("CameraUI", typeof(Camera)).GetComponent<Camera>())
                    .Set("txtDialog", dialog.Child("Text", typeof(Text)).GetComponent<Text>());
            });
        }

        /// <summary>
        /// Read afresh on each use, so it gives the current aside, or null once the aside has been
        /// destroyed.
        /// </summary>
        private static AsideControl Aside
        {
            get { return World.Get<GameGlobalData>().asideControl; }
        }

        /// <summary>
        /// Looks the button up by child name under the aside and calls its click handler directly
        /// with a new event, with no pointer raycast involved.
        /// </summary>
        private static void Click(string key)
        {
            Aside.transform.Find(key).GetComponent<TallenorUINormalButton>().OnPointerClick(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void ShowSignalShowsTheTypesTextWithTheGuideAndHideDestroys()
        {
            Setup();
            // Contest_SelectPhoto opens with the dialog at (-225, 220, 0) and the aside at x
            // -1000. After 1.2 s the dialog has scaled to one, the guide role under RoleParent is
            // active and the player camera sits below 1.6.
            World.Get<AsideShowSignal>().Dispatch(AsideType.Contest_SelectPhoto);
            var aside = Aside;
            var dialog = aside.transform.Find("Dialog");
            Assert.Equal("Pick the best photo!", dialog.GetComponentInChildren<Text>().text);
            Assert.Equal(new Vector3(-225, 220, 0), dialog.localPosition);
            Assert.Equal(-1000f, aside.transform.localPosition.x);

            EngineLoop.Run(1.2f);
            Assert.Equal(Vector3.one, dialog.localScale);
            var role = aside.transform.Find("RoleParent/tallenor_contest_guide");
            Assert.True(role.gameObject.activeSelf);
            Assert.True(aside.transform.Find("CameraPlayer").localPosition.y < 1.6f);

            // Hiding with true destroys the aside. Even the reference kept above then compares
            // equal to null, as a destroyed Unity object does.
            World.Get<AsideHideSignal>().Dispatch(true);
            EngineLoop.Run(1f);
            Assert.True(aside == null);
            Assert.True(Aside == null);
        }

        [Fact]
        public void HideDuringTheShowStopsTheShow()
        {
            Setup();
            World.Get<AsideShowSignal>().Dispatch(AsideType.Contest_Ready);
            var dialog = Aside.transform.Find("Dialog");
            Assert.Equal(new Vector3(-250, 315, 0), dialog.localPosition);
            EngineLoop.Run(0.2f);
            // Hiding with false after 0.2 s does not remove the aside, since Aside is still read
            // below. After 2 s the dialog is at scale zero and the player camera is inactive.
            World.Get<AsideHideSignal>().Dispatch(false);
            EngineLoop.Run(2f);
            Assert.Equal(Vector3.zero, dialog.localScale);
            Assert.False(Aside.transform.Find("CameraPlayer").gameObject.activeSelf);
        }

        [Fact]
        public void ShowAndHideInOneFrameLeaveNoAside()
        {
            Setup();
            // Show and hide in the same frame: after 1 s there is no aside, and EngineLoop has
            // logged no error.
            World.Get<AsideShowSignal>().Dispatch(AsideType.Contest_SelectPhoto);
            World.Get<AsideHideSignal>().Dispatch(true);
            EngineLoop.Run(1f);
            Assert.True(Aside == null);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void MapResultAsideOpensTheContestResultOrCloses()
        {
            Setup();
            // Cleared first because the OK path below sets it. The second half then checks that
            // the shield leaves it false.
            ContestData.InDirectResult = false;
            World.Get<AsideShowSignal>().Dispatch(AsideType.Map_VIP_Result);
            Assert.Equal("Your results for Movie Star are ready!", Aside.transform.Find("Dialog/Text").GetComponent<Text>().text);
            Assert.True(Aside.transform.Find("btnOK").gameObject.activeSelf);
            // OK is clicked twice with 1.2 s between. One second after the second click, the
            // direct-result flag is set, the scene is Contest and the aside is gone.
            Click("btnOK");
            EngineLoop.Run(1.2f);
            Click("btnOK");
            EngineLoop.Run(1f);
            Assert.True(ContestData.InDirectResult);
            Assert.Equal(TallenorSceneID.Contest, World.Get<GameGlobalData>().CurSceneID);
            Assert.True(Aside == null);

            // Reset again, since the first half left it true. This time the shield closes the
            // aside without setting the flag.
            ContestData.InDirectResult = false;
            World.Get<AsideShowSignal>().Dispatch(AsideType.Map_VIP_Result);
            EngineLoop.Run(1.2f);
            Click("btnShield");
            EngineLoop.Run(1f);
            Assert.True(Aside == null);
            Assert.False(ContestData.InDirectResult);
        }
    }
}
