namespace Assets.Scripts
{
    public static class Layer
    {
        public const int SlotZoom = (int)PhysicLayer.HandCard;
        public const int SlotZoomFront = (int)PhysicLayer.PannedCard;
    }
}
