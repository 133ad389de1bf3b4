/*
 * Routes profile updates to one of two PlayerSessionProfileWidget instances chosen by a
 * localPlayer flag: true targets the local player's widget, false the opponent's. Nearly every
 * method forwards its value to the matching widget setter. The class-and-fury setter first looks
 * up the class definition, converts the fury to that class's array index, and loads the fury
 * sprite with it. It then passes the sprite along.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    public class PlayersProfilesModule : UIBase
    {
        [SerializeField]
        private PlayerSessionProfileWidget _playerProfileWidget;
        [SerializeField]
        private PlayerSessionProfileWidget _opponentProfileWidget;

        public void SetProfileName(bool localPlayer, string playerName)
        {
            GetWidget(localPlayer).SetPlayerName(playerName);
        }

        public void SetProfileRankAndPosition(bool localPlayer, int rank, int position)
        {
            GetWidget(localPlayer).SetPlayerRankAndPosition(rank, position);
        }

        /// <summary>
        /// fury is used twice: converted to an array index only for loading the sprite, and passed
        /// unchanged to the widget, which uses it as a card index for the localized name and
        /// description.
        /// </summary>
        public void SetProfileWidgetsClassAndFury(bool localPlayer, CharacterClassType characterClassType, int fury)
        {
            CharacterClass newCharacterClassDef = Globals.CharacterClassesDatabase.GetCharacterClass(characterClassType);
            int idx = newCharacterClassDef.GetArrayIndexForFury(fury);
            Sprite furySprite = AssetLoadingUtilities.LoadClassFurySprite(characterClassType, idx);

            PlayerSessionProfileWidget widget = GetWidget(localPlayer);
            widget.SetClassInfo(characterClassType);
            widget.SetFuryInfo(furySprite, fury);
        }

        public void SetProfileAvatar(bool localPlayer, Sprite sprite)
        {
            GetWidget(localPlayer).SetAvatar(sprite);
        }

        public void SetProfileStatus(bool localPlayer, CharacterStatus status)
        {
            GetWidget(localPlayer).SetStatusInfo(status);
        }

        public void SetProfileHealthPoints(bool localPlayer, int hp)
        {
            GetWidget(localPlayer).SetHp(hp);
        }

        public void SetProfileArmor(bool localPlayer, int armor)
        {
            GetWidget(localPlayer).SetArmor(armor);
        }

        public void SetProfileCardCount(bool localPlayer, int cardCount)
        {
            GetWidget(localPlayer).SetCardCount(cardCount);
        }

        public void SetProfileInGuard(bool localPlayer, bool inGuard)
        {
            GetWidget(localPlayer).SetInGuard(inGuard);
        }

        /// <summary>
        /// A single switch point, so every setter targets the same widget for the same flag.
        /// </summary>
        private PlayerSessionProfileWidget GetWidget(bool localPlayer)
        {
            return localPlayer ? _playerProfileWidget : _opponentProfileWidget;
        }
    }
}
