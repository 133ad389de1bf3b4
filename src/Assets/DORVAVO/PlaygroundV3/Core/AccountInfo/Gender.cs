/*
 * Gender values; kUnset is 0, the default of any uninitialised field.
 */
namespace Playground
{
  public enum Gender
  {
    kUnset,
    kMale,
    kFemale
  }
}
