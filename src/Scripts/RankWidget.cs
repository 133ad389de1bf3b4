/*
 * Shows a rank icon, a rank number and a row of five, four or three stars based on rank tier, and
 * animates changes between ranks. The static sprite sheet is shared by all instances and must be
 * loaded with LoadSpriteSheet before any Init call. _currentRank and _currentStars hold what is on
 * screen, and CoRankUpdateAnim compares new values against them to decide direction, sounds and
 * which star to scale. Init cuts short any running animation before it redraws.
 */
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.SpriteSheetsHolders.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class RankWidget : MonoBehaviour
    {
        private const float ScaleSpeed = 2.5f;

        // Sprite sheet
        private static RankIconsSpriteSheet _spriteSheet = null;

        public Image RankIcon;

        public GameObject ThreeStarsGo;
        public GameObject FourStarsGo;
        public GameObject FiveStarsGo;

        public TextMeshProUGUI RankValueText;

        // --------------------------

        private int _currentRank;
        private int _currentStars;
        private bool _animationRunning;

        private List<Transform> _starList = new List<Transform>();

        public bool AnimationRunning {  get { return _animationRunning; } }

        private void Awake()
        {
            _animationRunning = false;

            // Only FiveStarsGo is checked; the other groups are assumed to be assigned along with
            // it.
            if (FiveStarsGo != null)
            {
                // Hide stars at start
                FiveStarsGo.SetActive(false);
                FourStarsGo.SetActive(false);
                ThreeStarsGo.SetActive(false);
            }
        }

        // --------------------------

        public void InitWithStars(int rank, int stars, int position)
        {
            // Hide stars if not ranked
			if (rank != 0) {
                Init(rank, stars, position, true);
            }
            else
            {
                // Rank 0 means unranked: no stars are shown, and the text shows the position
                // instead.
                Init(rank, 0, position, false);
            }
        }

        public void InitWithoutStars(int rank, int position)
        {
            Init(rank, 0, position, false);
        }

        private void Init(int rank, int stars, int position, bool withStars)
        {
            if (_animationRunning) { SkipAnimation(); }

            SetRankIcon(rank);
            // For example, rank 0 with position 42 shows "42".
            SetRankText(rank == 0 ? position : rank);

            if (withStars)
            {
                SetStarList(rank);
                HighlightStars(stars);
            }
        }

        //-------- RANK TEXT --------

        private void SetRankText(int rank)
        {
            // Values above 9999 are capped, so 12000 shows as "9999+".
            string rankText = rank > 9999 ? "9999+" : rank.ToString();
            RankValueText.text = rankText;
        }

        //-------- STARS --------

        private void SetStarList(int rank)
        {
            UndisplayStars();

            // Ranks 1–5 get five stars, 6–10 get four and 11–15 get three; above 15 every group
            // stays hidden.
            if (rank <= 5)
            {
                FiveStarsGo.SetActive(true);
                InitStars(FiveStarsGo);
            }
            else if (rank <= 10)
            {
                FourStarsGo.SetActive(true);
                InitStars(FourStarsGo);
            }
            else if (rank <= 15)
            {
                ThreeStarsGo.SetActive(true);
                InitStars(ThreeStarsGo);
            }
        }

        private void UndisplayStars()
        {
            ThreeStarsGo.SetActive(false);
            FourStarsGo.SetActive(false);
            FiveStarsGo.SetActive(false);
        }

        private void InitStars(GameObject parent)
        {
            // Rebuilds the list from the active group in child order, which HighlightStars and the
            // animations index into.
            _starList.Clear();

            for (int i = 0; i < parent.transform.childCount; ++i)
            {
                _starList.Add(parent.transform.GetChild(i));
            }
        }

        //-------- SPRITE SHEET --------

        public static void LoadSpriteSheet()
        {
            _spriteSheet = AssetLoadingUtilities.LoadRankIconsSpriteSheet();
        }

        //-------- RANK ICON --------

        private void SetRankIcon(int rank)
        {
            // Depends on the shared sheet set by LoadSpriteSheet.
            RankIcon.sprite = _spriteSheet.GetIcon(rank);
            _currentRank = rank;
        }

        //-------- STAR COLOR --------

        // Starts always at zero
        private void HighlightStars(int starsNb)
        {
            // Each star's first child is its highlight; with five stars and starsNb 2, only
            // indices 0 and 1 are lit.
            for (int i = 0; i < _starList.Count; ++i)
            {
                Transform star = _starList[i];
                Transform filter = star.GetChild(0);

                if (filter != null)
                {
                    filter.gameObject.SetActive(i < starsNb);
                }
            }

			_currentStars = starsNb;
        }

        //-------- RANK MANAGEMENT --------

        public void LaunchAnimation(int newRank, int newStars, int newPosition)
        {
            StartCoroutine(CoRankUpdateAnim(newRank, newStars, newPosition));
        }

        private void SkipAnimation()
        {
            _animationRunning = false;
            // Also stops any CoScaleStar running inside the animation, so star scales are reset
            // from wherever they stopped.
            StopAllCoroutines();
            ResetStarsScale();
        }

        private void ResetStarsScale()
        {
            foreach(Transform star in _starList)
            {
                Transform child = star.transform.GetChild(0);
                if (child != null)
                {
                    child.localScale = Vector3.one;
                }
            }
        }

        private IEnumerator CoRankUpdateAnim(int newRank, int newStars, int newPosition)
        {
            _animationRunning = true;

            // A smaller rank number counts as going up, as do more stars at the same rank: 8→6 is
            // up, and rank 6 with 2→3 stars is up.
            bool up = (newRank < _currentRank) || (newStars > _currentStars && newRank == _currentRank);

            // Star index to animate
            int starIdx = -1;

            // At the same ranked rank, the star gained (newStars-1) or lost (_currentStars-1) is
            // animated; going from 2 to 3 stars or from 3 to 2 both target index 2.
            if (newRank != 0 && newRank == _currentRank)
            {
                if(up)
                {
                    starIdx = newStars - 1;
                }
                else
                {
                    starIdx = _currentStars - 1;
                }
            }

            // Star animation only if anim and relevant
            if (starIdx >= 0 && newStars != _currentStars)
            {
                yield return StartCoroutine(CoScaleStar(_starList[starIdx].GetChild(0), up));
            }
            // If no concerned star, nothing happens, just wait
            else
            {
                // With no star to animate, a one-second wait keeps the timing before any rank
                // switch.
                yield return new WaitForSeconds(1);
            }

            // Rank sprite switch
            if (newRank != _currentRank)
            {
                // A larger rank number plays RankRankRaise; otherwise RankRankLoose is played.
                GameSound soundIdx = newRank > _currentRank ? GameSound.RankRankRaise : GameSound.RankRankLoose;

                SetRankIcon(newRank);
                SetRankText(newRank);
                if (newRank != 0)
                {
                    SetStarList(newRank);
                }
                else
                {
                    UndisplayStars();
                    _starList.Clear();
                }
                // When moving up, the new group starts empty and its first star grows in; when
                // moving down, it starts full and its last star shrinks out. For example, going
                // from rank 12 to rank 9 shows four empty stars and then grows star 0.
                HighlightStars(up ? 0 : _starList.Count);

                SoundManager.Instance.PlaySound(soundIdx);

                // Star animation
                starIdx = up ? 0 : _starList.Count - 1;
                // Skipped when no group is shown, such as after dropping to rank 0.
                if (_starList.Count > 0)
                {
                    yield return StartCoroutine(CoScaleStar(_starList[starIdx].GetChild(0), up));
                }
            }
			else if (newRank == 0) {
				// Rank stays unranked, so only the displayed position changes.
				SetRankText(newPosition);
			}

            // If SkipAnimation stops the coroutine first, this line is not reached, so
            // SkipAnimation clears the flag itself.
            _animationRunning = false;
        }

        private IEnumerator CoScaleStar(Transform star, bool up)
        {
            Vector3 one = Vector3.one;
            // Growing goes from 0.1 to 1 and shrinking from 1 to 0.1 at 2.5 per second, which
            // takes about 0.36 s.
            float curScale = up ? 0.1f : 1;
            float coef = up ? ScaleSpeed : -ScaleSpeed;

            if (up)
            {
                // The highlight is activated first so that its growth is visible.
                star.gameObject.SetActive(true);
            }

            star.localScale = one * curScale;
            while ((up && curScale < 1) || (!up && curScale > 0.1f))
            {
                curScale += coef * Time.deltaTime;
                star.localScale = one * curScale;

                yield return null;
            }

            GameSound soundIdx = GameSound.RankStarEarned;

            // OnZero, unhighlight new rank gained, and set scale back to 1
            if (!up)
            {
                // A shrunk highlight is hidden and its scale restored, so a later highlight
                // appears at full size.
                star.localScale = one;
                star.gameObject.SetActive(false);

                soundIdx = GameSound.RankStarLoose;
            }

            SoundManager.Instance.PlaySound(soundIdx);
        }
    }
}
