/*
 * Two banner placements; BOTTOM_CENTER is zero and so the default value.
 */
namespace MATSDK
{
  public enum MATBannerPosition
  {
    BOTTOM_CENTER,
    TOP_CENTER,
  }
}
