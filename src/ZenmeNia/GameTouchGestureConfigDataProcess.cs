namespace ZenmeNia
{
    public partial class GameTouchGestureConfigData<T>
    {
        /// <summary>
        /// Hands the gesture to the callback given when the gesture was enabled.
        /// </summary>
        public override void ProcessGesture(Gesture gesture)
        {
            if (OnGesture != null)
            {
                OnGesture((T)gesture);
            }
        }
    }
}
