using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// This is the character trace (movement and hand cards)
    /// </summary>
    public class GhostScript : MonoBehaviour
    {
        [SerializeField]
        private Transform _moveAreaRoot;
        [SerializeField]
        private TextMeshProUGUI _moveIndicatorText;

        [SerializeField]
        private float _initialPosScaleCoef;
        [SerializeField]
        private float _movedScaleCoef;

        private Animator _ghostAnimator;
        private Animator _playerAnimator;

        private bool _atInitialPos;
        public bool AtInitialPos { get { return _atInitialPos; } }

        public bool IsActive { get { return gameObject.activeSelf; } }
        
        private void Awake()
        {
            _ghostAnimator = GetComponent<Animator>();
        }

        public void SetPlayerAnimator(Animator playerAnimator)
        {
            _playerAnimator = playerAnimator;
            _ghostAnimator.runtimeAnimatorController = _playerAnimator.runtimeAnimatorController;
        }

        /// <summary>
        /// Setup the ghost as being the player (at initial position), same look, same state, so that the player can select a new move
        /// The position is the position where we stopped following the player (when showing the panel)
        /// Same goes with the rotation
        /// So basically, the user feel that the ghost is exactly where he lifted his finger
        /// </summary>
        public void Setup(Vector3 position, Quaternion rotation, int moveValue)
        {
            // This will position us at the initial pos, too
            ShowAtInitialPos(position);

            transform.rotation = rotation;
            _moveAreaRoot.rotation = Quaternion.identity;

            SetDisplayedMoveValue(moveValue);

            // Apply same look/state than the player has
            _ghostAnimator.SetInteger("IdleIndex", _playerAnimator.GetInteger("IdleIndex"));
            _ghostAnimator.SetInteger("Status", _playerAnimator.GetInteger("Status"));
            _ghostAnimator.SetBool("InGuard", _playerAnimator.GetBool("InGuard"));
        }

        public void Show(Vector3 position)
        {
            Show(position, _movedScaleCoef);
            _atInitialPos = false;
        }

        public void ShowAtInitialPos(Vector3 position)
        {
            Show(position, _initialPosScaleCoef);
            _atInitialPos = true;
        }

        public void SetDisplayedMoveValue(int moveValue)
        {
            _moveIndicatorText.text = moveValue.ToString();
        }

        private void Show(Vector3 position, float scaleFactor)
        {
            var wasActive = gameObject.activeSelf;

            // The x comparison is due to the fact that this method  is repeatedly called between 2 cells when moving the ghost
            // Playing the sound many times makes useless noise
            if (!Mathf.Approximately(transform.position.x, position.x) || !wasActive)
            {
                transform.position = position;
                transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsMovePositionSelection);

                // When coming from an inactive state, activate ghost and play trigger
                if (!wasActive)
                {
                    gameObject.SetActive(true);
                    _ghostAnimator.SetTrigger("ChangeIdle");
                }
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
