using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A UnityEvent whose listeners receive a Card2d argument.
    /// </summary>
    public class Card2dEvent : UnityEvent <Card2d>
    {

    }
}
