using UnityEngine;

namespace Assets.Scripts.DebugClasses
{
    public class DebugUIResources : MonoBehaviour
    {
        public Texture SquareTexture;
        public Texture PlayerRabbid;
        public Texture OpponentRabbid;
        public Texture ActiveRabbid;
    }
}
