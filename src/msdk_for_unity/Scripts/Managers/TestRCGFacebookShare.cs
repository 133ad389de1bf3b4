using UnityEngine;

/// <summary>
/// Test component added once MSDK is initialized
/// </summary>
public class TestRCGFacebookShare : MonoBehaviour
{
}
