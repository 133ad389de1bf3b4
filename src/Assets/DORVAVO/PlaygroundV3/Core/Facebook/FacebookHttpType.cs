/*
 * HTTP verbs for Facebook requests; kPost is 0 and the default.
 */
namespace Playground
{
  public enum FacebookHttpType
  {
    kPost,
    kGet,
    kDelete
  }
}
