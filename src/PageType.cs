/// <summary>
/// Six page kinds the game names, one value per page.
/// </summary>
public enum PageType
{
	MainPage,
	GamePage,
	InfoPage,
	StorePage,
	CharacterPage,
	CoinStorePage
}
