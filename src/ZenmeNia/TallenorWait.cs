/*
 * Coroutine helpers that wait and then run an action. Each must be started with a MonoBehaviour's
 * StartCoroutine, and each ends by calling Run, which skips a null action.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Coroutines that wait, then run an action (which may be null).
    /// </summary>
    public static class TallenorWait
    {
        public static IEnumerator WaitForTime(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            Run(action);
        }

        public static IEnumerator WaitForFrame(int frames, Action action = null)
        {
            // With frames of 0 or less the loop yields nothing, so the action runs as soon as the
            // coroutine starts.
            for (var i = 0; i < frames; i++)
            {
                yield return null;
            }
            Run(action);
        }

        /// <summary>
        /// Waits while the function returns true.
        /// </summary>
        public static IEnumerator WaitForFunc(Func<bool> whileTrue, Action action = null)
        {
            // The function is checked once a frame; if it is false at the start, the action runs
            // at once without waiting a frame.
            while (whileTrue())
            {
                yield return null;
            }
            Run(action);
        }

        public static IEnumerator WaitForYield(IEnumerator routine, Action action)
        {
            // Yielding the inner enumerator makes Unity run it as a nested coroutine, so the
            // action runs only after that coroutine has finished.
            yield return routine;
            Run(action);
        }

        private static void Run(Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
