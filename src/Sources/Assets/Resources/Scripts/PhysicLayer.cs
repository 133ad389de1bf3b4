/*
 * Named layer numbers. The values 0, 1, 2, 4 and 5 match Unity's built-in layers, 8 to 11 come
 * after them, and 3, 6 and 7 have no name here.
 */
namespace Assets.Scripts
{
    public enum PhysicLayer
    {
        Default = 0,
        TransparentFX = 1,
        IgnoreRaycast = 2,
        Water = 4,
        UI = 5,
        HandCard = 8,
        HUDFront = 9,
        PannedCard = 10,
        Loading = 11,
    }
}
