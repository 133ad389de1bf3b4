/*
 * Stats an effect can show: Life, Move or Armor.
 */
namespace Assets.Scripts.Mono.Session
{
    public enum ERabbidStatFx
    {
        Life,
        Move,
        Armor
    }
}
