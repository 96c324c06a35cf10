/*
 * Starts and stops a scale tween on the button by switching a TallenorTweenScale component on and
 * off. The TweenScale property fetches that component, or adds one on first use. An added one
 * starts disabled.
 */
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// A button that can breathe to draw the player's eye, through the TallenorTweenScale on it.
    /// </summary>
    public class TallenorUITweenScaleButton : TallenorUINormalButton
    {
        private TallenorTweenScale TweenScale
        {
            get
            {
                var tweenScale = GetComponent<TallenorTweenScale>();
                if (tweenScale == null)
                {
                    tweenScale = gameObject.AddComponent<TallenorTweenScale>();
                    tweenScale.enabled = false;
                }
                return tweenScale;
            }
        }

        public bool isTweenScaleing
        {
            get { return TweenScale.IsTweening; }
        }

        public void PlayTweenScale()
        {
            // Switching off before on makes the enable a fresh change, even when the tween is
            // already enabled.
            TweenScale.enabled = false;
            TweenScale.enabled = true;
        }

        public void StopTweenScale()
        {
            TweenScale.enabled = false;
        }
    }
}
