using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	[Fact]
	public void TheStoreSellsPowerupsForCoinsAndOffersCoinsWhenShort()
	{
		Press("StoreButton");
		string screen = Screen;
		Assert.StartsWith("StorePage", screen);
		Assert.Contains("button StoreButton1 \"Coin Doubler\" \"Every coin counts twice\" \"$1.99\"", screen);
		Assert.Contains("\"Invisible Boost\" \"Start out invisible!\" \"You have: 0\" \"1200\"", screen);
		Assert.Contains("\"Revive\" \"Get 2nd chance after dying!\" \"You have: 0\" \"2400\"", screen);
		Assert.Contains("\"Restore Purchase\"", screen);
		Press("Coin Doubler");
		// Unpaid, the doubler purchase is refused and its pref stays 0.
		Assert.Contains("[billing] purchase of com.weltania.commanderduck.coindoubler refused", Printed);
		Assert.Equal(0, PlayerPrefs.GetInt("CoinDoubler"));

		Press("Invisible Boost");
		Assert.Contains("label \"Not enough coins!\"", Screen);
		// With 0 coins, the shortfall is the boost's whole price of 1200.
		Assert.Contains("You need 1200 more coins to complete your purchase. Buy 2400 coins for $0.99?", Screen);
		Press("Cancel");
		Assert.DoesNotContain("Not enough coins!", Screen);

		PlayerPrefs.SetInt("Coins", 3700);
		// 3700 - 1200 - 2400 leaves 100, which the coin label shows. Nothing has been bought, so
		// the restore reports 0.
		Press("Invisible Boost");
		Press("Revive");
		Assert.Equal(1, PlayerPrefs.GetInt("InvisiblePowerups"));
		Assert.Equal(1, PlayerPrefs.GetInt("RevivePowerups"));
		Assert.Contains("label \"100\"", Screen);
		Press("Restore Purchase");
		Assert.Contains("[billing] 0 purchases restored", Printed);

		Press("Buy Coins");
		Assert.StartsWith("CoinStorePage", Screen);
		Press("BackButton");
		Assert.StartsWith("StorePage", Screen);
		Press("BackButton");
		Assert.StartsWith("MainPage", Screen);
	}

	[Fact]
	public void TheCoinStoreListsFourProductsThatAreRefusedUnpaid()
	{
		Press("StoreButton");
		Press("Buy Coins");
		string screen = Screen;
		Assert.Contains("\"2400 Coins\" \"A bag of 2400 coins\" \"$0.99\"", screen);
		Assert.Contains("\"4800 Coins\" \"A sack of 4800 coins\" \"$1.99\"", screen);
		Assert.Contains("\"12000 Coins\" \"A chest of 12000 coins\" \"$3.99\"", screen);
		Assert.Contains("\"Coin Doubler\" \"Every coin counts twice\" \"$1.99\"", screen);
		foreach (string product in new[] { "2400 Coins", "4800 Coins", "12000 Coins", "Coin Doubler" })
			Press(product);
		foreach (string id in new[] { "coin1", "coin2", "coin3", "coindoubler" })
			Assert.Contains("[billing] purchase of com.weltania.commanderduck." + id + " refused", Printed);
		Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void APaidPurchaseAddsItsCoinsOrTheDoubler()
	{
		Unibiller.AcceptPayments();
		Press("StoreButton");
		Press("Invisible Boost");
		// Buy on the shortfall dialog pays for 2400 coins, and the boost then takes its 1200,
		// leaving 1200.
		Press("Buy");
		Assert.Equal(1, PlayerPrefs.GetInt("InvisiblePowerups"));
		Assert.Equal(1200, PlayerPrefs.GetInt("Coins"));

		Press("Buy Coins");
		Press("2400 Coins");
		Press("4800 Coins");
		Press("12000 Coins");
		Press("Coin Doubler");
		// 1200 + 2400 + 4800 + 12000 = 20400. The doubler adds no coins, and on the store page it
		// shows Active instead of a price.
		Assert.Equal(20400, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(1, PlayerPrefs.GetInt("CoinDoubler"));
		Assert.Contains("label \"20400\"", Screen);
		Press("BackButton");
		Assert.Contains("\"Coin Doubler\" \"Every coin counts twice\" \"Active\"", Screen);
	}

	[Fact]
	public void CharactersAreSelectedOrUnlockedWithCheese()
	{
		Press("ChangeCharacterButton");
		string screen = Screen;
		Assert.StartsWith("CharacterPage", screen);
		Assert.Contains("button Outline \"Mousy\"", screen);
		Assert.Contains("button Outline \"Molly\"", screen);
		Assert.Contains("button Outline \"Mr. M\"", screen);
		Press("Molly");
		Assert.Contains("label \"Not enough cheese!\"", Screen);
		// With 0 cheese, Molly's shortfall is her whole price of 1200.
		Assert.Contains("You need 1200 more cheese to complete your purchase. Buy 1200 cheese for $0.99?", Screen);
		Press("Cancel");
		Assert.DoesNotContain("Not enough cheese!", Screen);

		PlayerPrefs.SetInt("Cheese", 3600);
		// Starting from 3600, Molly's 1200 and Mr. M's 2400 leave 0 cheese. Character holds 1 to 3
		// for the three characters, and picking Mousy needs no cheese.
		Press("Molly");
		Assert.Equal(2, PlayerPrefs.GetInt("Character"));
		Press("Mr. M");
		Assert.Equal(3, PlayerPrefs.GetInt("Character"));
		Assert.Equal(0, PlayerPrefs.GetInt("Cheese"));
		Press("Mousy");
		Assert.Equal(1, PlayerPrefs.GetInt("Character"));
		Press("BackButton");
		Assert.StartsWith("MainPage", Screen);
	}

	[Fact]
	public void TheCheesePackOfferedFitsTheDeficitAndAPaidOneUnlocks()
	{
		Press("ChangeCharacterButton");
		Press("Mr. M");
		// With 0 cheese, the shortfall for Mr. M is 2400, and the pack offered differs from the
		// one offered below for a shortfall of 900.
		Assert.Contains("Buy 2400 cheese for $2.99?", Screen);
		Press("Cancel");

		PlayerPrefs.SetInt("Cheese", 1500);
		Press("Mr. M");
		Assert.Contains("You need 900 more cheese to complete your purchase. Buy 2400 cheese for $0.99?", Screen);
		Press("Buy");
		// Unpaid, the pack is refused. The same steps after AcceptPayments buy it and set
		// Character3Unlocked.
		Assert.Contains("[billing] purchase of com.weltania.amazingescape.cheese1 refused", Printed);

		Unibiller.AcceptPayments();
		Press("Mr. M");
		Press("Buy");
		Assert.Equal(1, PlayerPrefs.GetInt("Character3Unlocked"));
		Assert.Equal(300, PlayerPrefs.GetInt("Cheese"));
	}
}
