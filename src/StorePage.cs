/*
 * Runs the in-app store. Start lays out four rows (coin doubler, two powerups paid in coins,
 * restore purchases) and a Buy Coins button, but only when the billing library reports it is
 * initialised. Real-money purchases go through Unibiller. Their results arrive at
 * HandleonPurchaseComplete, which is subscribed in OnEnter and unsubscribed on both exits, and are
 * saved in PlayerPrefs. Powerups are paid from the Coins preference. When coins fall short,
 * _selectedPowerup remembers the choice and a modal dialog offers a coin pack; once that pack is
 * bought, the remembered powerup purchase is retried.
 */
using Prime31;
using UnityEngine;

public class StorePage : Page
{
    /// <summary>
    /// Share of the screen height taken by the not-enough-coins dialog band. At 0.6 it leaves 20%
    /// above and 20% below.
    /// </summary>
    private static float kDialogHeight = 0.6f;
    private FLabel _storeButton1Price;
	private FContainer _dialog;
	/// <summary>
	/// 0 means none, 1 the invisible boost and 2 the revive. It is set when coins fall short, and
	/// CoinsPurchased reads it to retry that purchase.
	/// </summary>
	private int _selectedPowerup;
	private FLabel _storeButton2Count;
	private FLabel _storeButton3Count;

    public StorePage()
    {
        ListenForUpdate( HandleUpdate );
        ListenForResize(HandleResize);
    }

	private static string GetProductTitle(PurchasableItem item)
	{
		// Drops everything from the first '(' onward and trims trailing spaces. For example, "Coin
		// Doubler (My Game)" becomes "Coin Doubler". A title that starts with '(' returns the text
		// after it, because the empty first part is removed.
		string returnString = item.localizedTitle;
		if(item.localizedTitle.Contains("("))
		{
			string[] parts = item.localizedTitle.Split(new char[]{'('},System.StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length > 0)
			{
				returnString = parts[0].TrimEnd();
			}
		}
		return returnString;
	}

    public override void Start()
    {
        FButton backButton = new FButton("BackButton");
        AddChild(backButton);
        backButton.x = backButton.sprite.width / 2.0f + Futile.screen.halfWidth * 0.02f;
        backButton.y = backButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        backButton.SignalRelease += this.HandleBackButtonSignalRelease;

		if(Unibiller.Initialised)
		{
			PurchasableItem item = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coindoubler");
	        FButton storeButton1 = new FButton("StoreButton1");
	        // Row pitch is one button height plus 1% of the screen height. The rows sit at +1.5,
	        // +0.5, -0.5 and -1.5 pitches from the centre, so all four are stacked evenly around
	        // the middle.
	        float yOffset = storeButton1.sprite.height + Main.instance.height * 0.01f;

	        float tempY = Main.instance.halfHeight + yOffset*1.5f;
	        AddChild(storeButton1);
	        storeButton1.x = Futile.screen.halfWidth;
	        storeButton1.y = tempY;
	        storeButton1.SignalRelease += this.HandleStoreButton1Clicked;

	        FSprite coinSprite1 = new FSprite("DoubleCoin");
	        storeButton1.AddChild(coinSprite1);
	        // Child coordinates are relative to the button's centre. This puts the icon's left
	        // edge 2% of the screen width inside the button's left edge.
	        coinSprite1.x -= storeButton1.sprite.width / 2.0f - coinSprite1.width / 2.0f - Futile.screen.width * 0.02f;

			FLabel tempLabel = new FLabel(Main.instance.kFontName,GetProductTitle(item));
	        storeButton1.AddChild(tempLabel);
	        tempLabel.alignment = FLabelAlignment.Left;
	        // Text starts 30% of the button width left of centre. The title sits 10% of the button
	        // height above centre and the description below it, at a smaller scale.
	        tempLabel.x -= storeButton1.sprite.width * 0.3f;
	        tempLabel.y = storeButton1.sprite.height * 0.1f;
	        tempLabel.scale = 0.8f;

			tempLabel = new FLabel(Main.instance.kFontName,item.localizedDescription);
	        storeButton1.AddChild(tempLabel);
	        tempLabel.alignment = FLabelAlignment.Left;
	        tempLabel.x -= storeButton1.sprite.width * 0.3f;
	        tempLabel.y -= storeButton1.sprite.height * 0.1f;
	        tempLabel.scale = 0.5f;

			// Shows N/A when the store gives no price, and Active once the doubler is owned.
			string priceString = string.IsNullOrEmpty(item.localizedPriceString)?"N/A":item.localizedPriceString;

			if(PlayerPrefs.GetInt("CoinDoubler")==1)
			{
				priceString = "Active";
			}
	        _storeButton1Price = new FLabel(Main.instance.kFontName,priceString);
	        storeButton1.AddChild(_storeButton1Price);
	        // Places the price 36.5% of the button width right of centre (-50% + 86.5%).
	        _storeButton1Price.x = storeButton1.sprite.width/2*-1 + storeButton1.sprite.width*0.865f;
			_storeButton1Price.scale = 0.8f;

	        tempY = Main.instance.halfHeight + yOffset*0.5f;
	        FButton storeButton2 = new FButton("StoreButton2");
	        AddChild(storeButton2);
	        storeButton2.x = Futile.screen.halfWidth;
	        storeButton2.y = tempY;
	        storeButton2.SignalRelease += this.HandleStoreButton2Clicked;

	        FSprite coinSprite2 = new FSprite("PowerupInvisible");
	        storeButton2.AddChild(coinSprite2);
	        coinSprite2.x -= storeButton2.sprite.width / 2.0f - coinSprite2.width / 2.0f - Futile.screen.width * 0.02f;

			FLabel titleLable2 = new FLabel(Main.instance.kFontName,"Invisible Boost");
	        storeButton2.AddChild(titleLable2);
			titleLable2.alignment = FLabelAlignment.Left;
			titleLable2.x -= storeButton2.sprite.width * 0.3f;
			titleLable2.y = storeButton2.sprite.height * 0.1f;
			titleLable2.scale = 0.8f;
	        
	        FLabel instructions1Lable2 = new FLabel(Main.instance.kFontName,"Start out invisible!");
	        storeButton2.AddChild(instructions1Lable2);
			instructions1Lable2.alignment = FLabelAlignment.Left;
			instructions1Lable2.x -= storeButton2.sprite.width * 0.3f;
			instructions1Lable2.y -= storeButton2.sprite.height * 0.115f;
			instructions1Lable2.scale = 0.5f;
			
			_storeButton2Count = new FLabel(Main.instance.kFontName,string.Format("You have: {0}",PlayerPrefs.GetInt("InvisiblePowerups")));
	        storeButton2.AddChild(_storeButton2Count);
			_storeButton2Count.alignment = FLabelAlignment.Left;
			_storeButton2Count.x -= storeButton2.sprite.width * 0.3f;
			_storeButton2Count.y -= storeButton2.sprite.height * 0.285f;
			_storeButton2Count.scale = 0.5f;

	        FSprite priceImage2 = new FSprite("StatCoin");
	        storeButton2.AddChild(priceImage2);
	        // The coin icon sits against the right edge with the same 2% margin. The price text is
	        // right-justified against it by subtracting the text width from a left-aligned x.
	        priceImage2.x = storeButton2.sprite.width / 2.0f - priceImage2.width / 2.0f - Futile.screen.width * 0.02f;
	        
	        FLabel priceLable2 = new FLabel(Main.instance.kFontName,"1200");
	        storeButton2.AddChild(priceLable2);
			priceLable2.alignment = FLabelAlignment.Left;
			priceLable2.x -= storeButton2.sprite.width * 0.3f;
			priceLable2.x = priceImage2.x - Futile.screen.width * 0.02f - priceLable2.textRect.width;
			priceLable2.scale = 0.8f;

	        tempY = Main.instance.halfHeight - yOffset*0.5f;
	        FButton storeButton3 = new FButton("StoreButton2");
	        AddChild(storeButton3);
	        storeButton3.x = Futile.screen.halfWidth;
	        storeButton3.y = tempY;
	        storeButton3.SignalRelease += this.HandleStoreButton3Clicked;
	        
	        FSprite coinSprite3 = new FSprite("PowerupTiny");
	        storeButton3.AddChild(coinSprite3);
	        coinSprite3.x -= storeButton3.sprite.width / 2.0f - coinSprite3.width / 2.0f - Futile.screen.width * 0.02f;

	        FLabel titleLable3 = new FLabel(Main.instance.kFontName,"Revive");
	        storeButton3.AddChild(titleLable3);
			titleLable3.alignment = FLabelAlignment.Left;
			titleLable3.x -= storeButton3.sprite.width * 0.3f;
			titleLable3.y = storeButton3.sprite.height * 0.1f;
			titleLable3.scale = 0.8f;
	        
	        FLabel instructions1Lable3 = new FLabel(Main.instance.kFontName,"Get 2nd chance after dying!");
	        storeButton3.AddChild(instructions1Lable3);
			instructions1Lable3.alignment = FLabelAlignment.Left;
			instructions1Lable3.x -= storeButton3.sprite.width * 0.3f;
			instructions1Lable3.y -= storeButton3.sprite.height * 0.115f;
			instructions1Lable3.scale = 0.5f;
			
			_storeButton3Count = new FLabel(Main.instance.kFontName,string.Format("You have: {0}",PlayerPrefs.GetInt("RevivePowerups")));
	        storeButton3.AddChild(_storeButton3Count);
			_storeButton3Count.alignment = FLabelAlignment.Left;
			_storeButton3Count.x -= storeButton3.sprite.width * 0.3f;
			_storeButton3Count.y -= storeButton3.sprite.height * 0.285f;
			_storeButton3Count.scale = 0.5f;

	        FSprite priceImage3 = new FSprite("StatCoin");
	        storeButton3.AddChild(priceImage3);
	        priceImage3.x = storeButton3.sprite.width / 2.0f - priceImage3.width / 2.0f - Futile.screen.width * 0.02f;
	        
	        FLabel priceLable3 = new FLabel(Main.instance.kFontName,"2400");
	        storeButton3.AddChild(priceLable3);
			priceLable3.alignment = FLabelAlignment.Left;
			priceLable3.x -= storeButton2.sprite.width * 0.3f;
			priceLable3.x = priceImage3.x - Futile.screen.width * 0.02f - priceLable3.textRect.width;
			priceLable3.scale = 0.8f;

	        tempY = Main.instance.halfHeight - yOffset*1.5f;
	        FButton storeButton4 = new FButton("StoreButton3");
	        AddChild(storeButton4);
	        storeButton4.x = Futile.screen.halfWidth;
	        storeButton4.y = tempY;
	        storeButton4.SignalRelease += this.HandleStoreButton5Clicked;

	        FSprite coinSprite5 = new FSprite("DoubleCoin");
	        storeButton4.AddChild(coinSprite5);
	        coinSprite5.x -= storeButton4.sprite.width / 2.0f - coinSprite5.width / 2.0f - Futile.screen.width * 0.02f;
	        
	        FLabel titleLable5 = new FLabel(Main.instance.kFontName,"Restore Purchase");
	        storeButton4.AddChild(titleLable5);
			titleLable5.alignment = FLabelAlignment.Left;
	        titleLable5.x -= storeButton4.sprite.width * 0.3f;
	        titleLable5.y = storeButton4.sprite.height * 0.1f;
	        titleLable5.scale = 0.8f;
	        
	        FLabel instructions1Lable5 = new FLabel(Main.instance.kFontName,"Restores past purchases");
	        storeButton4.AddChild(instructions1Lable5);
	        instructions1Lable5.alignment = FLabelAlignment.Left;
	        instructions1Lable5.x -= storeButton4.sprite.width * 0.3f;
	        instructions1Lable5.y -= storeButton4.sprite.height * 0.1f;
	        instructions1Lable5.scale = 0.5f;

	        FSprite coinImage5 = new FSprite("RestartButton");
	        storeButton4.AddChild(coinImage5);
	        coinImage5.x = storeButton4.sprite.width/2*-1 + storeButton4.sprite.width*0.865f;
	        
	        // Top-right Buy Coins button. Its margins come from its own texture width rather than
	        // the screen size.
	        FButton buyMoreCoinButton = new FButton("BlankRectangleButton");
	        buyMoreCoinButton.x = Futile.screen.width - buyMoreCoinButton.sprite.textureRect.width/2.0f - buyMoreCoinButton.sprite.textureRect.width*0.02f;
	        buyMoreCoinButton.y = Main.instance.height - buyMoreCoinButton.sprite.textureRect.height*1.5f - buyMoreCoinButton.sprite.textureRect.width*0.02f*2;
	        AddChild(buyMoreCoinButton);
	        buyMoreCoinButton.SignalRelease += this.HandleBuyMoreCoinButton;

	        FLabel tempLabel1 = new FLabel(Main.instance.kFontName,"Buy Coins");
	        tempLabel1.scale = 0.8f;
	        buyMoreCoinButton.AddChild(tempLabel1);
		}
    }

	private void HandleonTransactionsRestored (bool obj)
	{
	}

	/// <summary>
	/// Starts a purchase only while the doubler is not owned. The result comes back later through
	/// HandleonPurchaseComplete.
	/// </summary>
	private void HandleStoreButton1Clicked(FButton button)
    {
		if(PlayerPrefs.GetInt("CoinDoubler") != 1)
		{
			Unibiller.initiatePurchase("com.weltania.commanderduck.coindoubler");
		}
    }

	/// <summary>
	/// Public entry point that takes a string and leads to the same update as the purchase event.
	/// The response text is ignored.
	/// </summary>
	public void StorePageCoinDoublerPurchasedCallback(string response)
	{
		CoinDoublerPurchased();
	}

	/// <summary>
	/// Builds the modal in its own container at sortZ 20, so a single RemoveChild removes all of
	/// it. _dialog holds the container until Buy or Cancel is pressed.
	/// </summary>
	private void PromptBuyMoreCoins(int itemCost)
	{
		_dialog = new FContainer ();
		_dialog.sortZ = 20;
		AddChild (_dialog);

		FButton blocker = new FButton("PageIconUnselected");
		// Scaled 1000 times so this button spans the screen beneath the dialog's own content.
		blocker.scale = 1000.0F;
		_dialog.AddChild( blocker );

		WTPolygonSprite sprite1 = new WTPolygonSprite(new WTPolygonData(new Vector2[]{ new Vector2(0,0),new Vector2(0,Main.instance.height),new Vector2(Futile.screen.width,Main.instance.height),new Vector2(Futile.screen.width,0)}));
        sprite1.color = Color.black;
		// A full-screen black layer at 59% opacity dims the store. The solid band added next holds
		// the dialog text and buttons.
		sprite1.alpha = 0.59f;
        _dialog.AddChild(sprite1);

		WTPolygonSprite dialogBackground = new WTPolygonSprite(new WTPolygonData(new Vector2[]{ new Vector2(0,0),new Vector2(0,Main.instance.height*kDialogHeight),new Vector2(Futile.screen.width,Main.instance.height*kDialogHeight),new Vector2(Futile.screen.width,0)}));
		dialogBackground.x = 0;
		// Centres the band vertically: its bottom sits half the band height below the middle of
		// the screen.
		dialogBackground.y = Main.instance.halfHeight - Main.instance.height*kDialogHeight/2.0f;
        dialogBackground.color = Color.black;
		_dialog.AddChild(dialogBackground);

        FLabel label = new FLabel(Main.instance.kFontName,"Not enough coins!");
        label.x = Futile.screen.halfWidth;
        label.y = Main.instance.halfHeight + Main.instance.height*kDialogHeight/2.0f - label.textRect.height;
        label.scale = 0.75f;
        _dialog.AddChild( label );

		PurchasableItem item = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coin1");
		int coins = PlayerPrefs.GetInt("Coins");
		// For example, 1000 coins against the 1200 boost gives 200 needed. The offer shows the
		// localized price of the coin1 pack, which CoinsPurchased credits as 2400 coins.
		int coinsNeeded = itemCost - coins;

        FLabel label2 = new FLabel(Main.instance.kFontName,string.Format("You need {0} more coins to complete your purchase.\nBuy 2400 coins for {1}?",coinsNeeded,item.localizedPriceString));
		label2.x = Futile.screen.halfWidth;
        label2.y = Main.instance.halfHeight;
        label2.scale = 0.6f;
        _dialog.AddChild( label2 );

        FButton buyMoreCoinButton = new FButton("BlankRectangleButton");
		buyMoreCoinButton.x = Futile.screen.halfWidth - buyMoreCoinButton.sprite.width;
		// Buy and Cancel sit one button width either side of centre, two button heights above the
		// band's bottom edge.
		buyMoreCoinButton.y = Main.instance.halfHeight - Main.instance.height*kDialogHeight/2.0f + buyMoreCoinButton.sprite.height*2;
        _dialog.AddChild(buyMoreCoinButton);
        buyMoreCoinButton.SignalRelease += this.HandleBuyMoreCoinsButtonClick;
        FLabel label3 = new FLabel(Main.instance.kFontName,"Buy");
        label3.scale = 0.8f;
        buyMoreCoinButton.AddChild(label3);
  
		FButton cancelBuyMoreCoinButton = new FButton("BlankRectangleButton");
		cancelBuyMoreCoinButton.x = Futile.screen.halfWidth + cancelBuyMoreCoinButton.sprite.width;
		cancelBuyMoreCoinButton.y = Main.instance.halfHeight - Main.instance.height*kDialogHeight/2.0f + cancelBuyMoreCoinButton.sprite.height*2;
		_dialog.AddChild(cancelBuyMoreCoinButton);
		cancelBuyMoreCoinButton.SignalRelease += this.HandleCancelBuyMoreCoinsButtonClick;
		FLabel label4 = new FLabel(Main.instance.kFontName,"Cancel");
		label4.scale = 0.8f;
		cancelBuyMoreCoinButton.AddChild(label4);
	}

	private void HandleCancelBuyMoreCoinsButtonClick(FButton button)
	{
		// Removing the container drops every dialog element at once. Nulling the field marks that
		// no dialog is open.
		RemoveChild(_dialog);
		_dialog = null;
	}

	private void HandleBuyMoreCoinsButtonClick(FButton button)
	{
		RemoveChild(_dialog);
		_dialog = null;
		// The dialog closes before the purchase starts. Coins arrive later through
		// HandleonPurchaseComplete.
		Unibiller.initiatePurchase("com.weltania.commanderduck.coin1");
	}

	public void StorePageCoin1PurchasedCallback(string response)
	{
		CoinsPurchased();
	}

	private void HandleStoreButton2Clicked(FButton button)
    {
		// Spends 1200 coins on one invisible powerup, saves both counts, and refreshes the row
		// label and the shared stats. The button argument is never read, which lets CoinsPurchased
		// call this with null.
		int coins = PlayerPrefs.GetInt("Coins");
		if(coins >= 1200)
		{
			coins -= 1200;
			PlayerPrefs.SetInt ("Coins", coins);
			int invisiblePowerups = PlayerPrefs.GetInt("InvisiblePowerups");
			invisiblePowerups++;
			PlayerPrefs.SetInt("InvisiblePowerups",invisiblePowerups);
			PlayerPrefs.Save();
			_storeButton2Count.text = string.Format("You have: {0}",invisiblePowerups);
			Main.instance.UpdateStats();
		}
		else
		{
			// Remembers this item so the purchase can be retried after a coin pack is bought.
			_selectedPowerup = 1;
			PromptBuyMoreCoins(1200);
		}
    }

	private void HandleStoreButton3Clicked(FButton button)
    {
		// Same flow as the invisible boost, for a revive at 2400 coins.
		int coins = PlayerPrefs.GetInt("Coins");
		if(coins >= 2400)
		{
			coins -= 2400;
			PlayerPrefs.SetInt ("Coins", coins);
			int revivePowerups = PlayerPrefs.GetInt("RevivePowerups");
			revivePowerups++;
			PlayerPrefs.SetInt("RevivePowerups",revivePowerups);
			PlayerPrefs.Save();
			_storeButton3Count.text = string.Format("You have: {0}",revivePowerups);
			Main.instance.UpdateStats();
		}
		else
		{
			_selectedPowerup = 2;
			PromptBuyMoreCoins(2400);
		}
    }

    private void HandleStoreButton5Clicked(FButton button)
    {
		Unibiller.restoreTransactions();
    }

    private void HandleBuyMoreCoinButton(FButton button)
    {
		// Both exits remove the handlers that OnEnter adds. Each entry then holds exactly one
		// subscription, and these events stop reaching this page while another page is shown.
		Unibiller.onPurchaseComplete -= HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored -= HandleonTransactionsRestored;
        Main.instance.GoToPage(PageType.CoinStorePage, null, null);
    }

    private void HandleBackButtonSignalRelease(FButton button)
    {
		Unibiller.onPurchaseComplete -= HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored -= HandleonTransactionsRestored;
        // Returns to the previous page, whereas the Buy Coins button moves forward to the coin
        // store.
        Main.instance.PopPage();
    }

    protected void HandleResize(bool wasOrientationChange)
    {       
    }
    
    protected void HandleUpdate()
    {
    }

	private void CoinDoublerPurchased()
	{
		// Saves ownership before updating the label, so the row's handler and later visits treat
		// the doubler as owned.
		PlayerPrefs.SetInt("CoinDoubler",1);
		PlayerPrefs.Save();
		_storeButton1Price.text = "Active";
	}

	private void CoinsPurchased()
	{
		// Credits 2400 coins per coin1 purchase. If a powerup purchase had fallen short, it is
		// then replayed: with enough coins it is paid, otherwise the dialog opens again. For
		// example, 1000 + 2400 = 3400 coins, and paying 1200 for the boost leaves 2200.
		int coins = PlayerPrefs.GetInt("Coins");
		coins += 2400;
		PlayerPrefs.SetInt ("Coins", coins);
		PlayerPrefs.Save();
		Main.instance.UpdateStats();
		if(_selectedPowerup > 0)
		{
			switch(_selectedPowerup)
			{
				case 1:
					HandleStoreButton2Clicked( null );
				break;
				case 2:
					HandleStoreButton3Clicked( null );
				break;
			}
		}
	}

	private void HandleonPurchaseComplete (PurchasableItem obj)
	{
		// Dispatches by product id. Any other id is ignored.
		if(obj.Id == "com.weltania.commanderduck.coindoubler")
		{
			CoinDoublerPurchased();
		}
		if(obj.Id == "com.weltania.commanderduck.coin1")
		{
			CoinsPurchased();
		}
	}

	/// <summary>
	/// Runs on each entry. It subscribes the purchase handlers and re-reads the doubler preference
	/// so the label matches what is saved.
	/// </summary>
	public override void OnEnter ()
	{
		Unibiller.onPurchaseComplete += HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored += HandleonTransactionsRestored;
		
		if(PlayerPrefs.GetInt("CoinDoubler")==1)
		{
			_storeButton1Price.text = "Active";
		}
	}
}
