/*
 * Turns a BasicMenuButtonGroup into a class picker. The selected class is read from whichever
 * button is selected. Lock states come either from the profile's unlocked classes or from a
 * playability check, and each pass ends by re-initializing the button listeners.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class ClassSelectorModule : BasicMenuButtonGroup
    {
        /// <summary>
        /// None means either nothing is selected or the selected button has no ClassSelectorButton
        /// component.
        /// </summary>
        public CharacterClassType SelectedCharacterType
        {
            get
            {
                if (SelectedButton != null)
                {
                    var classButton = SelectedButton.GetComponent<ClassSelectorButton>();
                    if (classButton != null)
                        return classButton.ClassType;
                }

                return CharacterClassType.None;
            }
        }

        public void CheckClassValidities()
        {
            foreach (var button in _buttonsList)
            {
                var classButton = button as ClassSelectorButton;
                if (classButton != null)
                {
                    // A None button is always unlocked; any other class is unlocked only if the
                    // profile session reports it unlocked. Buttons that are not class buttons are
                    // skipped.
                    if (classButton.ClassType == CharacterClassType.None || Menu.ClientProfileSession.IsCharacterClassUnlocked(classButton.ClassType))
                    {
                        button.Unlock();
                    }
                    else
                    {
                        button.Lock();
                    }
                }
            }

            // Called once after the whole pass rather than once per button.
            ReInitButtonsListeners();
        }

        public void UnlockClassesButtons()
        {
            foreach (var button in _buttonsList)
            {
                var classButton = button as ClassSelectorButton;
                if (classButton != null)
                {
                    // None buttons keep whatever lock state they already had; only real classes
                    // are switched by playability here.
                    if (classButton.ClassType != CharacterClassType.None)
                    {
                        if (GameTools.IsPlayableCharacterClassType(classButton.ClassType))
                        {
                            button.Unlock();
                        }
                        else
                        {
                            button.Lock();
                        }
                    }
                }
            }

            ReInitButtonsListeners();
        }

        /// <summary>
        /// Saves the selected button's index, clears the selection, then selects that index again,
        /// so the current choice is re-applied. With no selection, index 0 is used.
        /// </summary>
        public void SelectDefaultButton()
        {
            int defaultButtonIndex = 0;

            if (SelectedButton != null)
            {
                defaultButtonIndex = _buttonsList.IndexOf(SelectedButton);
                SelectButton(null);
            }

            SelectButton(defaultButtonIndex);
        }

        public void SelectClass(CharacterClassType classType)
        {
            var classButton = GetButtonForClass(classType);
            SelectButton(classButton);
        }

        /// <summary>
        /// The first match wins; returns null when no button has that class.
        /// </summary>
        public ClassSelectorButton GetButtonForClass(CharacterClassType classType)
        {
            for (int i = 0; i < _buttonsList.Count; ++i)
            {
                var classButton = _buttonsList[i] as ClassSelectorButton;
                if (classButton != null && classButton.ClassType == classType)
                    return classButton;
            }
            return null;
        }

        public void DisplayLevelInfo(bool on)
        {
            for (int i = 0; i < _buttonsList.Count; ++i)
            {
                // Every button in the group must be a ClassSelectorButton, or this cast throws
                // InvalidCastException.
                ClassSelectorButton classButton = (ClassSelectorButton)_buttonsList[i];
                classButton.DisplayXpViewer(on);
            }
        }
    }
}
