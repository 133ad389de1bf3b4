/*
 * Dev or Prod first-party environment; Dev is zero, the default.
 */
namespace Playground
{
  public enum FirstPartyEnvironment
  {
    Dev,
    Prod
  }
}
