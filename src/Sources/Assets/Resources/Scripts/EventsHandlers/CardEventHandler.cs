/*
 * Callback for a card event, which receives the GraphicCard3d involved and returns nothing.
 */
using Assets.Scripts.Mono.Common;

namespace Assets.Scripts.EventsHandlers
{
    public delegate void CardHandler(GraphicCard3d card);
}
