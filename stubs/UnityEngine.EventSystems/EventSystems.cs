// Stand-in for UnityEngine.EventSystems (uGUI): EventSystem (selection kept, pointer never over UI), event data, handler interfaces, input modules.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        // A part a scene's UI element always has (dropdown label, slider fill), made blank on first use when nothing was wired.
        internal T Part<T>(string name) where T : Component { var go = new GameObject(name); go.transform.SetParent(transform, false); return go.AddComponent<T>(); }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();
        public static EventSystem current
        {
            get { m_EventSystems.RemoveAll(e => e == null); return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
            // Setting a system that is not in the list puts it first here; Unity only moves one
            // that is already listed and otherwise leaves current unchanged.
            set { m_EventSystems.Remove(value); if (value != null) m_EventSystems.Insert(0, value); }
        }
        public bool sendNavigationEvents = true;
        GameObject m_CurrentSelected;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();
        protected virtual void OnEnable() { if (!m_EventSystems.Contains(this)) m_EventSystems.Add(this); }
        protected virtual void OnDisable() => m_EventSystems.Remove(this);
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made during another selection returns silently here; Unity logs an error
            // about selecting while already selecting, then returns.
            if (alreadySelecting || selected == m_CurrentSelected) return;
            alreadySelecting = true;
            try
            {
                if (m_CurrentSelected != null) foreach (var h in m_CurrentSelected.GetComponents<MonoBehaviour>()) (h as IDeselectHandler)?.OnDeselect(pointer);
                m_CurrentSelected = selected;
                if (selected != null) foreach (var h in selected.GetComponents<MonoBehaviour>()) (h as ISelectHandler)?.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }
        /// <summary>
        /// Always false here; in Unity it is true while the pointer is over a UI element its
        /// raycasters hit.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public abstract class BaseRaycaster : UIBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class EventTrigger : MonoBehaviour { }
}
