/*
 * Menu states. Login is 0, Count (10) equals the number of real states, and None is -1 so it lies
 * outside 0 to Count-1.
 */
namespace Assets.Scripts.Mono.Menus
{
	public enum EMenuState
	{
		Login,
		MainMenu,
		PlayModeSelection,
		DeckBuilder,
		Shop,
		CardPackOpening,
		Settings,
		Missions,
		WardRobe,
		Tutorial,
		Count,
		None = -1
	}
}
