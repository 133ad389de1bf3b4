/*
 * Tutorial condition data holding a TapType value in a property that shares the type's name.
 */
namespace Assets.Scripts
{
    public class TapTutorialCondition : TutorialCondition
    {
        public TapType TapType { get; set; }
    }
}
