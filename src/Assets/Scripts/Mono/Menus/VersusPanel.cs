using System;
using System.Collections;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
    /// <summary>
    /// The versus screen shown before a game: both players, then the fury choice if asked, then the game launch
    /// </summary>
    public class VersusPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _localPlayerNameText;
        [SerializeField]
        private TextMeshProUGUI _opponentNameText;
        [SerializeField]
        private Image _localPlayerImage;
        [SerializeField]
        private Image _opponentImage;
        [SerializeField]
        private FuryModule _furyModule;
        [SerializeField]
        private float _versusDuration = 3f;

        private MatchInfo _matchInfo;
        private UnityAction _launchAction;
        private UnityAction _abortAction;
        private Coroutine _versusCoroutine;

        private void OnEnable()
        {
            Connection.Down += ConnectionDownHandler;
        }

        private void OnDisable()
        {
            Connection.Down -= ConnectionDownHandler;
        }

        public void Init(MatchInfo matchInfo)
        {
            _matchInfo = matchInfo;

            _localPlayerNameText.text = matchInfo.LocalPlayerName;
            _opponentNameText.text = matchInfo.OpponentName;
            _localPlayerImage.sprite = AssetLoadingUtilities.LoadClassVersusSprite(matchInfo.LocalPlayerCharacterClass, false);
            _opponentImage.sprite = AssetLoadingUtilities.LoadClassVersusSprite(matchInfo.OpponentCharacterClass, true);
        }

        public void Display(bool displayFury, UnityAction launchAction, UnityAction abortAction)
        {
            _launchAction = launchAction;
            _abortAction = abortAction;

            gameObject.SetActive(true);

            if (displayFury)
            {
                CharacterClassType localClass = _matchInfo.LocalPlayerCharacterClass;
                int furiesCount = Menu.ClientProfileSession.GetUnlockedFuriesCount(localClass);
                _furyModule.Display(localClass, furiesCount, Launch, Abort);
            }
            else
            {
                _versusCoroutine = StartCoroutine(LaunchAfterVersus());
            }
        }

        public void StopVersus()
        {
            if (_versusCoroutine != null)
            {
                StopCoroutine(_versusCoroutine);
                _versusCoroutine = null;
            }

            if (_furyModule != null)
            {
                _furyModule.StopFuryChoice();
            }

            _launchAction = null;
            _abortAction = null;
            gameObject.SetActive(false);
        }

        private IEnumerator LaunchAfterVersus()
        {
            yield return new WaitForSeconds(_versusDuration);
            _versusCoroutine = null;
            Launch();
        }

        private void Launch()
        {
            UnityAction launchAction = _launchAction;
            _launchAction = null;
            _abortAction = null;
            if (launchAction != null)
            {
                launchAction();
            }
        }

        private void Abort()
        {
            UnityAction abortAction = _abortAction;
            _launchAction = null;
            _abortAction = null;
            if (abortAction != null)
            {
                abortAction();
            }
        }

        private void ConnectionDownHandler(object sender, EventArgs e)
        {
            if (Menu.IsGameHandledRemotely())
            {
                Abort();
            }
        }
    }
}
