/*
 * Menu prefab identifiers grouped by role and numbered in declaration order from MenuSkeleton (0).
 * Count comes last, so it equals the number of prefab members before it, which is 42.
 */
namespace Assets.Scripts.Mono.Menus {
	public enum EMenuPrefab {
		MenuSkeleton,

		// Popups
		PromptTextPopup,
		EULAPopUp,
		NewsFeedPopup,
		SeasonRankPopup,

		// Columns
		MainMenuColumn,
		PlayModeSelectorColumn,
		ClassSelectorColumn,
		ShopColumn,
		SettingSelectorColumn,
		DeckBuilderColumn,
		CardCollectionClassSelectorColumn,
		FilterSelectorColumn,
		LockerRoomClassSelectorColumn,
		
		// Body's
		MainMenuBody,
		ClassInfoBody,
		OpponentInfoBody,
		WardrobeBody,
		ShopCardPackBody,
		ShopCostumeBody,
		ShopGameCurrencyBody,
		SettingsBody,
		CreditBody,
		SocialNetworkBody,
		NotificationBody,
		MiniCardCollectionOverviewBody,
		CardCollectionOverviewBody,
		DeckInformationBody,
		TutorialBody,
		WipBody,
		QuestBody,
		OverviewBody,

		// Pseudo menu
		LoginModule,
		BoosterOpeningModule,
		CardZoomModule,
		MissionsModule,
		RewardMenuModule,
		VersusPanel,

		// Tutorial
		TutorialMenuTextBoxSmall,
		TutorialMenuTextBox,

        // minicard
        MiniCard,
        MiniCardLabel,
		
		/// <summary>
		/// New prefabs must be added above this line; otherwise Count no longer equals the number
		/// of prefab members.
		/// </summary>
		Count
	}
}
