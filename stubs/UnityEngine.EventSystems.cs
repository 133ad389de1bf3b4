// Stand-in for Unity's UI event system (UnityEngine.EventSystems: UIBehaviour, BaseEventData, PointerEventData,
// the handler interfaces): inert holder, not the real library. No pointer is read; handlers run only when
// code calls them, or when a test taps an object of the screen (PointerInput.Tap, as the input module would send it).

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    // The screen's pointer, for tests: a tap (press and release) on an object, sent to its components' handlers.
    public static class PointerInput
    {
        public static void Tap(GameObject target)
        {
            PointerEventData data = new PointerEventData();
            foreach (Component c in target.GetComponents<Component>())
            {
                IPointerDownHandler handler = c as IPointerDownHandler;
                if (handler != null)
                {
                    handler.OnPointerDown(data);
                }
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                IPointerUpHandler handler = c as IPointerUpHandler;
                if (handler != null)
                {
                    handler.OnPointerUp(data);
                }
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                IPointerClickHandler handler = c as IPointerClickHandler;
                if (handler != null)
                {
                    handler.OnPointerClick(data);
                }
            }
        }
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

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
