using Game;
using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>
    /// Names the buttons a triggered click is for: by id, or by key.
    /// </summary>
    public class TallenorUIButtonIDProperty
    {
        public TallenorUIButtonIDProperty(TallenorUIButtonID buttonID)
        {
            ButtonID = buttonID;
        }

        public TallenorUIButtonIDProperty(string buttonKey)
        {
            ButtonKey = buttonKey;
        }

        public TallenorUIButtonID ButtonID { get; private set; }
        public string ButtonKey { get; private set; }

        public bool Matches(TallenorUINormalButton button)
        {
            return ButtonKey != null ? button.ButtonKey == ButtonKey : button.ButtonID == ButtonID;
        }
    }

    /// <summary>
    /// Clicks the buttons the property names from code, as if the player had clicked them.
    /// </summary>
    public class TallenorUIButtonTriggerClickSignal : Signal<TallenorUIButtonIDProperty>
    {
    }

    /// <summary>
    /// Closes the popup on top.
    /// </summary>
    public class TallenorRemovePopupSignal : Signal
    {
    }
}
