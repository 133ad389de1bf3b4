/*
 * Declares an empty internal helper type with no members or behaviour.
 */
namespace Assets.Scripts
{
    internal class DeSerializeHelper
    {
    }
}
