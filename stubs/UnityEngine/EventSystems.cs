// Stands in for the Unity engine: the UI event system (selection, input modules, event interfaces).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    public abstract class AbstractEventData
    {
        /// <summary>
        /// Stays true once Use is called, because this stub has no Reset to clear it; Unity's
        /// AbstractEventData has a Reset that sets used back to false.
        /// </summary>
        public virtual bool used { get; private set; }

        public virtual void Use()
        {
            used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        protected EventSystem eventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Carries no pointer data in this stub, unlike Unity's PointerEventData, which holds the
        /// pointer's position, delta, button, and press and drag targets.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>Base of the engine's UI scripts: its messages are virtual so subclasses override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get { return (h, d) => h.OnUpdateSelected(d); } }

        /// <summary>Calls the function on each live, enabled component of target that handles T.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            T[] handlers = target.GetComponents<T>();
            int n = 0;
            foreach (T h in handlers)
            {
                Behaviour b = h as Behaviour;
                if (b != null && !b.isActiveAndEnabled)
                    continue;
                try
                {
                    functor(h, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
                n++;
            }
            return n > 0;
        }
    }

    /// <summary>
    /// Each frame (Update) it updates the input modules on its object and runs Process on the first
    /// that should be active, as Unity's event system does.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> sSystems = new List<EventSystem>();
        private GameObject mSelected;
        private BaseInputModule mCurrentModule;

        public static EventSystem current
        {
            get { return sSystems.Count > 0 ? sSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return mSelected; }
        }

        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            sSystems.Add(this);
        }

        protected override void OnDisable()
        {
            sSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != mSelected)
            {
                ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.deselectHandler);
                mSelected = selected;
                ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        protected virtual void Update()
        {
            if (current != this)
                return;
            BaseInputModule[] modules = GetComponents<BaseInputModule>();
            foreach (BaseInputModule m in modules)
                if (m.IsActive())
                    m.UpdateModule();
            foreach (BaseInputModule m in modules)
            {
                if (!m.IsActive() || !m.ShouldActivateModule())
                    continue;
                if (mCurrentModule != m)
                {
                    if (mCurrentModule != null)
                        mCurrentModule.DeactivateModule();
                    mCurrentModule = m;
                    m.ActivateModule();
                }
                m.Process();
                return;
            }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        private EventSystem mEventSystem;

        protected EventSystem eventSystem
        {
            get { return mEventSystem; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            mEventSystem = GetComponent<EventSystem>();
        }

        public abstract void Process();

        public virtual bool ShouldActivateModule()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        public virtual void UpdateModule()
        {
        }

        public virtual void ActivateModule()
        {
        }

        public virtual void DeactivateModule()
        {
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            // Returns a new object on every call in this stub. Unity's input module keeps one
            // cached BaseEventData and resets it before returning it, so here handlers never see
            // state left over from an earlier event.
            return new BaseEventData(eventSystem);
        }
    }
}
