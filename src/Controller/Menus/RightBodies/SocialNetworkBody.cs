/*
 * Four buttons that each open a fixed web page through Application.OpenURL. Show attaches the
 * handlers and Hide removes them, and the onClick events are exposed so other code can add
 * listeners of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class SocialNetworkBody : RightBody
	{
		[SerializeField]
		private Button _twitterButton;
		[SerializeField]
		private Button _facebookButton;
		[SerializeField]
		private Button _webButton;
		[SerializeField]
		private Button _communityButton;
		
		/// <summary>
		/// Each handler below passes one of these strings unchanged to Application.OpenURL.
		/// </summary>
		private string twitterURL = "https://twitter.gamestudio.example/gamestudio";
		private string facebookURL = "https://facebook.gamestudio.example/GameStudioMobile/";
		private string webURL = "https://www.gamestudio.example/";
		private string communityURL = "http://forums.gamestudio.example/forumdisplay.php/39";
		
		/// <summary>
		/// Returns the button's own event, so listeners added through it fire alongside the
		/// built-in handlers while the body is shown.
		/// </summary>
		public Button.ButtonClickedEvent TwitterButtonClicked
		{
			get { return _twitterButton.onClick; }
		}

		public Button.ButtonClickedEvent FacebookButtonClicked
		{
			get { return _facebookButton.onClick; }
		}

		public Button.ButtonClickedEvent WebButtonClicked
		{
			get { return _webButton.onClick; }
		}

		public Button.ButtonClickedEvent CommunityButtonClicked
		{
			get { return _communityButton.onClick; }
		}

		#region Unity callbacks

		public override void Show()
		{
			// Show and Hide need to alternate; a second Show without Hide would add each handler
			// again and open the page twice per click.
			base.Show();
			_twitterButton.onClick.AddListener(TwitterButtonClickHandler);
			_facebookButton.onClick.AddListener(FacebookButtonClickHandler);
			_webButton.onClick.AddListener(WebButtonClickHandler);
			_communityButton.onClick.AddListener(CommunityButtonClickHandler);
		}

		public override void Hide()
		{
			base.Hide();
			_twitterButton.onClick.RemoveListener(TwitterButtonClickHandler);
			_facebookButton.onClick.RemoveListener(FacebookButtonClickHandler);
			_webButton.onClick.RemoveListener(WebButtonClickHandler);
			_communityButton.onClick.RemoveListener(CommunityButtonClickHandler);
		}

		#endregion

		public void TwitterButtonClickHandler() {
			Application.OpenURL(twitterURL);
		}
		
		public void FacebookButtonClickHandler() {
			Application.OpenURL(facebookURL);
		}
		
		public void WebButtonClickHandler() {
			Application.OpenURL(webURL);
		}
		
		public void CommunityButtonClickHandler() {
			Application.OpenURL(communityURL);
		}
	}
    
}
