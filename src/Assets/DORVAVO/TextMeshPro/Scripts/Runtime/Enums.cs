/*
 * Small enums for masking, offset modes, character kinds and distance-transform progress, plus
 * plain value structs that place a link, page or sprite within text by character and vertex
 * indices.
 */
namespace TMPro
{
    /// <summary>
    /// Masking Types
    /// </summary>
    public enum MaskingTypes
    {
        MaskOff,
        MaskHard,
        MaskSoft
    }

    public enum MaskingOffsetMode
    {
        Percentage,
        Pixel
    }

    /// <summary>
    /// Character Type
    /// </summary>
    public enum TMP_CharacterType { Character, Sprite }

    /// <summary>
    /// Mutable struct, so assignment copies it and edits to a copy leave the original unchanged.
    /// </summary>
    public struct TMP_LinkInfo
    {
        public int hashCode;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }

    /// <summary>
    /// Page bounds as first and last character indices plus vertical metrics.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }
}
