// Stand-in for Unity's UI event system (UnityEngine.EventSystems: UIBehaviour, BaseEventData, PointerEventData,
// the handler interfaces): inert holder, not the real library. No pointer is read; handlers run only when
// code calls them, or when a test taps or drags an object of the screen (PointerInput, as the input module would send it).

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

    // The screen's pointer, for tests: a tap (press and release) on an object, or a drag on it from a point to
    // another, sent to its components' handlers as the input module would send them.
    public static class PointerInput
    {
        public static void Tap(GameObject target)
        {
            PointerEventData data = new PointerEventData();
            Send<IPointerDownHandler>(target, delegate(IPointerDownHandler handler) { handler.OnPointerDown(data); });
            Send<IPointerUpHandler>(target, delegate(IPointerUpHandler handler) { handler.OnPointerUp(data); });
            Send<IPointerClickHandler>(target, delegate(IPointerClickHandler handler) { handler.OnPointerClick(data); });
        }

        // Pressed at a point, moved to the other and released there: no click. The drag begins once the pointer has
        // moved by the engine's drag threshold (10 pixels) towards the other point.
        public static void Drag(GameObject target, Vector2 from, Vector2 to)
        {
            PointerEventData data = new PointerEventData { position = from };
            Send<IPointerDownHandler>(target, delegate(IPointerDownHandler handler) { handler.OnPointerDown(data); });
            data.delta = (to - from) * (float)System.Math.Min(1.0, 10.0 / System.Math.Sqrt((to - from).sqrMagnitude));
            data.position = from + data.delta;
            Send<IBeginDragHandler>(target, delegate(IBeginDragHandler handler) { handler.OnBeginDrag(data); });
            data.delta = to - data.position;
            data.position = to;
            Send<IDragHandler>(target, delegate(IDragHandler handler) { handler.OnDrag(data); });
            Send<IPointerUpHandler>(target, delegate(IPointerUpHandler handler) { handler.OnPointerUp(data); });
            Send<IEndDragHandler>(target, delegate(IEndDragHandler handler) { handler.OnEndDrag(data); });
        }

        private static void Send<T>(GameObject target, System.Action<T> send) where T : class
        {
            foreach (Component c in target.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler != null)
                {
                    send(handler);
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
