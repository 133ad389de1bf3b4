/*
 * Base for right-side class panels: Awake instantiates a LevelWidgetExtended under a helper
 * transform. SetClassInfo looks the class up in the global CharacterClassesDatabase, shows its
 * Speed as the move value and refreshes the level widget. It relies on Awake having run, because
 * the widget only exists after it.
 */
using Assets.Scripts.Mono.Common;
using Assets.Scripts.DataHolders;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class ClassBodyBase : RightBody
	{
        #region Editor references
        [SerializeField]
        private TextMeshProUGUI _moveValueText;

        [SerializeField]
        private LevelWidgetExtended _levelWidgetExtendedPrefab;

        [SerializeField]
        private RectTransform _LevelWidgetHelper;

        private LevelWidgetExtended _levelWidgetExtended;
        #endregion
        
        #region MonoBehaviour
        private void Awake()
        {
            InitLevelWidget();
        }

        private void InitLevelWidget()
        {
            _levelWidgetExtended = (LevelWidgetExtended)Instantiate(_levelWidgetExtendedPrefab);
            // Both the Transform and the RectTransform are reset against the helper so the widget
            // sits at its origin.
            _levelWidgetExtended.transform.SetParentAsOrigin(_LevelWidgetHelper);
            _levelWidgetExtended.GetComponent<RectTransform>().SetParentAsRectOrigin(_LevelWidgetHelper);
        }
        #endregion

        #region Public API
        public virtual void SetClassInfo(CharacterClassType classType)
        {
            CharacterClass classDefinition = Globals.CharacterClassesDatabase.GetCharacterClass(classType);
            SetCharacteristics(classDefinition.Speed);
            _levelWidgetExtended.UpdateLevelWidget(classType);
        }
        #endregion

        #region Private Methods
        private void SetCharacteristics(int moveValue)
        {
            _moveValueText.text = moveValue.ToString();
        }
        #endregion
	}
}
