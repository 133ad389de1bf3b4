/*
 * Builds Facebook story posts for game events such as unlocking a card, building a deck, opening a
 * booster or levelling up, and sends each one through
 * MsdkHandler.Instance.FacebookPostStoryToWall. Each sharer assembles an action key, an object
 * type, a title, a description and a property map whose values are lists, and uses the default
 * launch URL when the caller passes an empty string.
 */
using System;
using System.Collections.Generic;

public class FacebookShare
{
    /// <summary>
    /// Action verbs of the stories; unlock is shared by card, level and fury posts, which differ
    /// only in object type.
    /// </summary>
    private const string unlock_action_key = "unlock";
    private const string build_action_key = "build";

    private static string _launchURL
    {
        get
        {
            return "https://www.game-download.example"; // The URL should point to the game download
        }
    }

    public static void ShareDeckBuilderCard(string cardName, string rabbidName, string imageURL, string title, string launchURL = "")
	{
		Dictionary<string, List<string>> properties =  new Dictionary<string, List<string>> ();
		properties.Add ("cardname" , new List<string>(new string[]{cardName}));
		properties.Add ("rabbidname" , new List<string>(new string[]{rabbidName}));

        string description = "I have unlocked " + cardName + " for the class " + rabbidName;
        MsdkHandler.Instance.FacebookPostStoryToWall(unlock_action_key, "card", cardName, imageURL, (launchURL == string.Empty) ? _launchURL : launchURL, description, properties, false);
	}

	public static void ShareDeckBuilderDeck(string deckName, string rabbidName, string imageURL, string title, string launchURL = "")
	{
		Dictionary<string, List<string>> properties =  new Dictionary<string, List<string>> ();
		properties.Add ("deckname" , new List<string>(new string[]{deckName}));
		properties.Add ("rabbidname" , new List<string>(new string[]{rabbidName}));

		string description = "I have built a new Deck: " + deckName + ", for the class " + rabbidName;
        MsdkHandler.Instance.FacebookPostStoryToWall(build_action_key, "deck", deckName, imageURL, (launchURL == string.Empty) ? _launchURL : launchURL, description, properties, false);
	}

	public static void ShareBoosterOpen(String boosterName, string imageURL, string title, string launchURL = "")
	{
		Dictionary<string, List<string>> properties =  new Dictionary<string, List<string>> ();
		List<string> imagesList = new List<string> ();
		imagesList.Add ("http://static.cdn.example/0052/shares/card0.jpg");
		imagesList.Add ("http://static.cdn.example/0052/shares/card1.jpg");
		imagesList.Add ("http://static.cdn.example/0052/shares/card2.jpg");
		imagesList.Add ("http://static.cdn.example/0052/shares/card3.jpg");
		imagesList.Add ("http://static.cdn.example/0052/shares/card4.jpg");
		imagesList.Add ("http://static.cdn.example/0052/shares/card5.jpg");
		// All six image URLs go under the single og:image key, and the handler adds each one as
		// its own property.
		properties.Add ("og:image" , imagesList);

        MsdkHandler.Instance.FacebookPostStoryToWall("open", "booster_alt", "Booster opening", imageURL, (launchURL == string.Empty) ? _launchURL : launchURL, "I have opened a booster!", properties, false);
	}

	public static void ShareAchievementUnlocked(string achievementName, int points, string secret, string imageURL, string title, string launchURL = "")
	{}

	public static void ShareLevelUp(int levelNo, string imageURL, string title, string launchURL = "")
	{
		Dictionary<string, List<string>> properties =  new Dictionary<string, List<string>> ();
		properties.Add ("levelno" , new List<string>(new string[]{levelNo.ToString()}));

        string description = "I have Leveled Up to " + levelNo;
        MsdkHandler.Instance.FacebookPostStoryToWall(unlock_action_key, "level", "Level - " + levelNo, imageURL, (launchURL == string.Empty) ? _launchURL : launchURL, description, properties, false);
	}

	public static void ShareFuryUnlocked(string furyName, string imageURL, string title, string launchURL = "")
	{
        Dictionary<string, List<string>> properties = new Dictionary<string, List<string>>();
        // Fury posts use the fury name both as the property value and as the story title.
        properties.Add("furyname", new List<string>(new string[] { furyName }));

        string description = "I have unlocked the " + furyName + " fury";
        MsdkHandler.Instance.FacebookPostStoryToWall(unlock_action_key, "fury", furyName, imageURL, (launchURL == string.Empty) ? _launchURL : launchURL, description, properties, false);
    }
}
