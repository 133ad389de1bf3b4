/*
 * Close, back, cancel and confirm events; kCommonEventCount is 4, their count.
 */
namespace Playground
{
  public enum CommonDisplayEventType
  {
    kOnClose,
    kOnBack,
    kOnCancel,
    kOnConfirm,
    kCommonEventCount
  }
}
