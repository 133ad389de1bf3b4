using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class DraggableCardEvent : UnityEvent<DraggableCard>
    {

    }
}
