// Stands in for the Unity engine: the UI text and input field (and UnityEvent); they keep their text and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added at run time are kept; Unity also invokes persistent listeners set
        /// in the editor.
        /// </summary>
        private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray())
                a();
        }
    }

    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { mListeners.Remove(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray())
                a(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : EventSystems.UIBehaviour
    {
    }

    /// <summary>Keeps its text; nothing types into it, so onEndEdit never fires by itself.</summary>
    public class InputField : Selectable
    {
        public class SubmitEvent : Events.UnityEvent<string>
        {
        }

        private string mText = "";

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>
        /// Never set in this stub; Unity sets it when an edit is cancelled.
        /// </summary>
        public bool wasCanceled { get; private set; }
    }
}
