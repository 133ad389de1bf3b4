/*
 * Payload recording how long a card stayed zoomed before zooming out.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class ZoomOutData : CustomTrackingEventData
    {
        public int CardId;
        public int TimeInZoom;

        public ZoomOutData(int CardId, int TimeInZoom)
        {
            this.CardId = CardId;
            this.TimeInZoom = TimeInZoom;
        }
    }
}
