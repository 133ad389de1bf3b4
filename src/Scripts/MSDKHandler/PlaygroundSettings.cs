using UnityEngine;

/// <summary>
/// Settings of the Playground login screens (Resources asset)
/// </summary>
public class PlaygroundSettings : ScriptableObject
{
    public Color highlightColor = Color.white;
    public bool useDevForFirstParty;
    public string facebookAppId = string.Empty;
    public string uplayEmailEditor = string.Empty;
    public string uplayPasswordEditor = string.Empty;
}
