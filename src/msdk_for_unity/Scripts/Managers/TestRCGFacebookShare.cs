using UnityEngine;

/// <summary>
/// Test component added once MSDK is initialized: posts each kind of Facebook story of the game
/// </summary>
public class TestRCGFacebookShare : MonoBehaviour
{
    public void TestShareDeckBuilderCard()
    {
        FacebookShare.ShareDeckBuilderCard("Test card", "Test class", string.Empty, "Test card");
    }

    public void TestShareDeckBuilderDeck()
    {
        FacebookShare.ShareDeckBuilderDeck("Test deck", "Test class", string.Empty, "Test deck");
    }

    public void TestShareBoosterOpen()
    {
        FacebookShare.ShareBoosterOpen("Test booster", string.Empty, "Test booster");
    }

    public void TestShareLevelUp()
    {
        FacebookShare.ShareLevelUp(2, string.Empty, "Test level");
    }

    public void TestShareFuryUnlocked()
    {
        FacebookShare.ShareFuryUnlocked("Test fury", string.Empty, "Test fury");
    }
}
