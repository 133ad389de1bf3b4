/*
 * Three gender values; UNKNOWN is zero, so any unset field holds it.
 */
namespace MATSDK
{
    public enum MATAdGender
    {
        UNKNOWN,
        MALE,
        FEMALE
    }
}
