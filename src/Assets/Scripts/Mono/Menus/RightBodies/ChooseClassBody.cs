/*
 * Class-choice panel that adds the localized class name, an avatar and a fight button on top of
 * ClassBodyBase's move value and level widget. IsChoosingForLocal, true here, picks the avatar
 * variant: its negation is passed to the sprite loader, so a subclass overriding it to false gets
 * the other sprite.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public abstract class ChooseClassBody : ClassBodyBase
	{
		#region Inspector references
		[SerializeField]
		private TextMeshProUGUI _classNameText;

		[SerializeField]
        private Image _avatarImage;

        [SerializeField]
        private Button _fightButton;
        public Button FightButton {get {return _fightButton;}}
        #endregion

        #region Properties
        public virtual bool IsChoosingForLocal
        {
            get { return true; }
        }
        #endregion

        #region Public API
        public override void SetClassInfo(CharacterClassType classType)
        {
            // The base call fills the move value and the level widget first.
            base.SetClassInfo(classType);
            _classNameText.text = Strings.GetCharacterClassLocalizedName(classType);
            _avatarImage.sprite = AssetLoadingUtilities.LoadClassChoiceSprite(classType, !IsChoosingForLocal);
        }

        public void SetFightAction(UnityAction callback)
        {
            // Cleared first so repeated calls replace the action instead of stacking; the sound
            // listener is re-added after the callback each time.
            _fightButton.onClick.RemoveAllListeners();
            _fightButton.onClick.AddListener(callback);
            _fightButton.onClick.AddListener(() => SoundManager.Instance.PlaySound(GameSound.UIFightButton));
        }
        #endregion
	}
}
