// Stand-in for Unity Standard Assets' image effect BlurOptimized: inert holder, not the real library (no rendering).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
