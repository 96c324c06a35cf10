/*
 * Checks how GameTouchControl arbitrates between tap, drag and pinch. Setup enables the three
 * gestures, each logging its name and phase to m_Events, and sets drag over tap and pinch over
 * drag. Frame sets the touches for one frame and steps the loop once. The tests feed finger
 * positions frame by frame and compare the logged events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class GestureArbitrationTests
    {
        private readonly List<string> m_Events = new List<string>();
        private GameTouchControl m_Touch;

        private void Setup()
        {
            World.Start();
            m_Touch = new GameObject("Scene").AddComponent<GameTouchControl>();
            m_Touch.EnabledGesture<TapGesture>(TallenorGestureType.Tap, g => m_Events.Add("tap"));
            m_Touch.EnabledGesture<DragGesture>(TallenorGestureType.Drag, g => m_Events.Add("drag " + g.Phase));
            m_Touch.EnabledGesture<PinchGesture>(TallenorGestureType.Pinch, g => m_Events.Add("pinch " + g.Phase));
            // The order is borne out by the tests: a started drag suppresses the tap, and a pinch
            // ends a running drag.
            m_Touch.AddGesturePrioritySettings(TallenorGestureType.Drag, TallenorGestureType.Tap);
            m_Touch.AddGesturePrioritySettings(TallenorGestureType.Pinch, TallenorGestureType.Drag);
        }

        private static void Frame(params Touch[] touches)
        {
            Input.SetTouches(touches);
            EngineLoop.Step();
        }

        [Fact]
        public void DragBlocksTapAndPinchEndsTheDrag()
        {
            Setup();
            // Down and up without moving is logged as a tap.
            Frame(World.Finger(0, 100, 100));
            Frame();
            Assert.Equal(new[] { "tap" }, m_Events);

            m_Events.Clear();
            Frame(World.Finger(0, 100, 100));
            // A 40-pixel move starts a drag and no tap is logged.
            Frame(World.Finger(0, 140, 100));
            // A second finger for one frame neither ends the drag nor starts a pinch, and a still
            // finger logs no drag update.
            Frame(World.Finger(0, 140, 100), World.Finger(1, 500, 500));
            Frame(World.Finger(0, 140, 100));
            Assert.Equal(new[] { "drag Started" }, m_Events);

            // Holding the second finger and moving it 100 pixels ends the drag and starts a pinch;
            // moving the first finger then updates the pinch.
            Frame(World.Finger(0, 140, 100), World.Finger(1, 300, 100));
            Frame(World.Finger(0, 140, 100), World.Finger(1, 400, 100));
            Frame(World.Finger(0, 150, 100), World.Finger(1, 400, 100));
            Assert.Equal(new[] { "drag Started", "drag Ended", "pinch Started", "pinch Updated" }, m_Events);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Fact]
        public void TouchDisabledBlocksNewGesturesButNotTheEndOfOne()
        {
            Setup();
            Frame(World.Finger(0, 100, 100));
            Frame(World.Finger(0, 140, 100));
            // With touch off, the running drag still updates and ends, but the tap that follows is
            // not logged.
            TallenorMainController.Instance.TouchEnable = false;
            Frame(World.Finger(0, 180, 100));
            Frame();
            Frame(World.Finger(0, 100, 100));
            Frame();
            Assert.Equal(new[] { "drag Started", "drag Updated", "drag Ended" }, m_Events);
        }
    }
}
