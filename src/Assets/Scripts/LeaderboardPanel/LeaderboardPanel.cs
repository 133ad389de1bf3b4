/*
 * Shows the season leaderboard as rows of text inside a scroll view. LoadLeaderboard subscribes to
 * the session profile's completion event and then asks the profile to load. The handler then
 * builds the rows, or shows a status message on failure, and clears the loading flag.
 * UnloadLeaderboard unsubscribes and destroys the rows. Each row is a clone of the template Text
 * in _entryWitness.
 */
using System;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
  public class LeaderboardPanel : UIBase
  {
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Text _seasonEndDateText;
    [SerializeField]
    private Text _leaderboardStatusText;
    /// <summary>
    /// Template row that is cloned for every entry and separator; each clone is activated, so the
    /// template itself can stay hidden.
    /// </summary>
    [SerializeField]
    private Text _entryWitness;

    /// <summary>
    /// Blocks repeat requests while one is pending; only the completion handler clears it, so
    /// LoadLeaderboard does nothing until that event fires.
    /// </summary>
    private bool _isLoadingLeaderboard;
    private NodeProfile _profile;

    public Button BackButton
    {
      get { return _backButton; }
    }

    private void Awake()
    {
      _isLoadingLeaderboard = false;
      _leaderboardStatusText.text = String.Empty;
    }

    public void SetSeasonEndsInText(string endsInText)
    {
      _seasonEndDateText.text = endsInText;
    }

    public void LoadLeaderboard()
    {
      if (!_isLoadingLeaderboard)
      {
        // Subscribing before the request means the result is still caught if the profile raises
        // the event before LoadLeaderboard returns.
        LoadProfile();
        _isLoadingLeaderboard = true;
        _leaderboardStatusText.text = Strings.Get(StringID.LEADERBOARD_SCREEN_LOADING);
        Menu.ClientProfileSession.Profile.LoadLeaderboard();
      }
    }

    public void UnloadLeaderboard()
    {
      UnloadProfile();
      ClearLeaderboard();
    }

    private void CreateLeaderboard(LeaderBoard leaderboard)
    {
      if (leaderboard.Entries.Count > 0)
      {
        int previousPos = 0;
        for (int i = 0; i < leaderboard.Entries.Count; i++)
        {
          LeaderboardEntry entry = leaderboard.Entries[i];
          // A gap in positions inserts a separator row: for positions 1, 2, 3, 10 it appears
          // between 3 and 10, and a first entry at position 5 gets one above it because
          // previousPos starts at 0.
          if ((entry.position - previousPos) > 1)
          {
            AddLeaderboardEntry(" - - -", Color.black, TextAnchor.MiddleCenter);
          }
          AddLeaderboardEntry(entry);
          previousPos = entry.position;
        }
        _leaderboardStatusText.text = String.Empty;
        Debug.LogFormat("Leaderboard loaded with {0} entries!", leaderboard.Entries.Count.ToString());
      }
      else
      {
        // An empty entry list counts as unavailable and is not treated as an error.
        _leaderboardStatusText.text = _leaderboardStatusText.text = Strings.Get(StringID.LEADERBOARD_SCREEN_UNAVAILABLE);
      }

      
    }

    private void ClearLeaderboard()
    {
      RectTransform content = _scrollRect.content;
      if (content != null && content.childCount > 0)
      {
        // Goes from the last child down, because DestroyImmediate removes each child at once and
        // would shift the indices ahead of a forward loop.
        for (int i = content.childCount - 1; i >= 0; i--)
        {
          DestroyImmediate(content.GetChild(i).gameObject);
        }
      }
      _leaderboardStatusText.text = String.Empty;
    }

    private void AddLeaderboardEntry(LeaderboardEntry entry)
    {
      int pos = entry.position;
      int grank = entry.rank;
      int stars = entry.stars;

      // Position 4, rank 12 and 30 stars give "#4 <username> - RANK 12 (30 stars)".
      string bonus = string.Format("#{0} {1} - RANK {2} ({3} stars)", pos.ToString(), entry.username, grank.ToString(),
        stars.ToString());
      // The requesting player's own row is drawn in green.
      Color color = entry.requester ? Color.green : Color.white;
      AddLeaderboardEntry(bonus, color, TextAnchor.MiddleLeft);
    }

    private void AddLeaderboardEntry(string txt, Color col, TextAnchor anchor)
    {
      if (_entryWitness == null)
      {
        Debug.LogError("LeaderboardPanel::AddLeaderboardEntry - Entry witness is null");
        return;
      }
      Text added = Instantiate(_entryWitness);
      if (added != null)
      {
        added.gameObject.SetActive(true);
        added.text = txt;
        added.alignment = anchor;
        added.color = col;
        added.transform.SetParent(_scrollRect.content);
      }
    }

    private void LoadProfile()
    {
      _profile = Menu.ClientProfileSession.Profile;
      _profile.LoadLeaderboardCompleted += LoadLeaderboardCompletedHandler;
    }

    private void UnloadProfile()
    {
      if (_profile != null)
      {
        _profile.LoadLeaderboardCompleted -= LoadLeaderboardCompletedHandler;
        _profile = null;
      }
    }

    private void LoadLeaderboardCompletedHandler(object sender, NodeProfileEventArgs nodeProfileEventArgs)
    {
      if (nodeProfileEventArgs.success)
      {
        // Leaderboard loaded correctly
        LeaderBoard profile = nodeProfileEventArgs as LeaderBoard;
        if (profile != null)
        {
          CreateLeaderboard(profile);
        }
      }
      else
      {
        Debug.LogError("Cannot load leaderboard: " + nodeProfileEventArgs.errorMessage);
        _leaderboardStatusText.text = Strings.Get(StringID.LEADERBOARD_SCREEN_EMPTY);
      }
      // Cleared on success and on failure, so a new load can be requested afterwards.
      _isLoadingLeaderboard = false;
    }
  }
}
