/*
 * Builds a coin store page whose rows show four billing products; it starts a purchase when a row
 * is tapped and credits the player when the billing library reports completion. Start lays out a
 * back button and, only when Unibiller is initialised, subscribes to purchase completion and
 * builds four stacked rows. The completion handler dispatches on product id, either adding coins
 * to the "Coins" PlayerPrefs integer or setting the "CoinDoubler" flag. The doubler row's price
 * label is kept in a field so it can switch to "Active". The back button removes the subscription
 * before popping the page.
 */
using UnityEngine;
using System;

public class CoinStorePage : Page
{
    /// <summary>
    /// Price label of the coin-doubler row, the only label changed after Start. It is assigned only
    /// when Unibiller was initialised, which is also the only case where the completion handler
    /// that writes it is subscribed.
    /// </summary>
    private FLabel _storeButton5Price;

    public CoinStorePage()
    {
        // The update and resize handlers registered here have empty bodies, so all layout happens
        // once in Start.
        ListenForUpdate(HandleUpdate);
        ListenForResize(HandleResize);
    }

    /// <summary>
    /// Keeps the text before the first '(' and trims trailing spaces, so "Gold Coins (Game)"
    /// becomes "Gold Coins". Because empty entries are removed, a title starting with '(' such as
    /// "(X) Coins" yields "X) Coins". A title without '(' is returned unchanged.
    /// </summary>
    private static string GetProductTitle(PurchasableItem item)
    {
        // strip any parenthesised suffix from the store title
        string purchaseItemTitle = item.localizedTitle;
        if (item.localizedTitle.Contains("("))
        {
            string[] names = item.localizedTitle.Split(new char[] { '(' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length > 0)
            {
                purchaseItemTitle = names[0].TrimEnd();
            }
        }
        return purchaseItemTitle;
    }

    override public void Start()
    {
        FButton backButton = new FButton("BackButton");
        AddChild(backButton);
        // Half the sprite size puts the button's corner at the origin, and the extra 2% of half
        // width and half height insets it from the bottom-left corner.
        backButton.x = backButton.sprite.width / 2.0f + Futile.screen.halfWidth * 0.02f;
        backButton.y = backButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        backButton.SignalRelease += HandleBackButtonSignalRelease;

        // The store rows and the purchase subscription are created only here, so an uninitialised
        // billing library leaves a page with just the back button.
        if (Unibiller.Initialised)
        {
            // Register for Unibiller events of interest
            Unibiller.onPurchaseComplete += HandleonPurchaseComplete;

            // Item 1
            PurchasableItem purchaseItem1 = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coin1");

            FButton storeButton1 = new FButton("StoreButton1");
            AddChild(storeButton1);
            // Row pitch is the sprite height plus 1% of screen height. Offsets of +1.5, +0.5, -0.5
            // and -1.5 pitches centre the four rows on the screen. For example, with halfHeight
            // 384 and pitch 100 the rows sit at 534, 434, 334 and 234.
            float buttonHeight = storeButton1.sprite.height + Main.instance.height * 0.01f;
            float buttonY = Main.instance.halfHeight + (buttonHeight * 1.5f);
            storeButton1.x = Futile.screen.halfWidth;
            storeButton1.y = buttonY;
            storeButton1.SignalRelease += HandleItem1ButtonPressed;

            FSprite icon1 = new FSprite("DoubleCoin");
            storeButton1.AddChild(icon1);
            // Child x is relative to the button centre. Subtracting (half button width - half icon
            // width - 2% screen width) puts the icon's left edge 2% of the screen width inside the
            // button's left edge. For example, with a 600 button, an 80 icon and a 1000 screen, x
            // = -240 and the icon spans -280..-200.
            icon1.x -= (storeButton1.sprite.width / 2.0f) - (icon1.width / 2.0f) - (Futile.screen.width * 0.02f);

            FLabel storeButton1Title = new FLabel(Main.instance.kFontName, GetProductTitle(purchaseItem1));
            storeButton1.AddChild(storeButton1Title);
            storeButton1Title.alignment = FLabelAlignment.Left;
            storeButton1Title.x -= storeButton1.sprite.width * 0.3f;
            // The title sits 10% of the button height above centre and the description sits below
            // it, both left-aligned from 30% of the button width left of centre.
            storeButton1Title.y = storeButton1.sprite.height * 0.1f;
            storeButton1Title.scale = 0.8f;

            FLabel storeButton1Description = new FLabel(Main.instance.kFontName, purchaseItem1.localizedDescription);
            storeButton1.AddChild(storeButton1Description);
            storeButton1Description.alignment = FLabelAlignment.Left;
            storeButton1Description.x -= storeButton1.sprite.width * 0.3f;
            storeButton1Description.y -= storeButton1.sprite.height * 0.1f;
            storeButton1Description.scale = 0.5f;

            // An empty or null store price shows "N/A" instead of a blank label.
            FLabel storeButton1Price = new FLabel(Main.instance.kFontName, string.IsNullOrEmpty(purchaseItem1.localizedPriceString) ? "N/A" : purchaseItem1.localizedPriceString);
            storeButton1.AddChild(storeButton1Price);
            // -w/2 + 0.865w puts the price centre 0.365 button widths right of centre, which is
            // 219 for a 600-wide button.
            storeButton1Price.x = ((storeButton1.sprite.width / 2.0f) * -1) + (storeButton1.sprite.width * 0.865f);
            storeButton1Price.scale = 0.8f;

            // Item 2
            buttonY = Main.instance.halfHeight + (buttonHeight * 0.5f);

            PurchasableItem purchaseItem2 = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coin2");

            FButton storeButton2 = new FButton("StoreButton1");
            AddChild(storeButton2);
            storeButton2.x = Futile.screen.halfWidth;
            storeButton2.y = buttonY;
            storeButton2.SignalRelease += HandleItem2ButtonPressed;

            FSprite icon2 = new FSprite("DoubleCoin");
            storeButton2.AddChild(icon2);
            icon2.x -= (storeButton2.sprite.width / 2.0f) - (icon2.width / 2.0f) - (Futile.screen.width * 0.02f);

            FLabel storeButton2Title = new FLabel(Main.instance.kFontName, GetProductTitle(purchaseItem2));
            storeButton2.AddChild(storeButton2Title);
            storeButton2Title.alignment = FLabelAlignment.Left;
            storeButton2Title.x -= storeButton2.sprite.width * 0.3f;
            storeButton2Title.y = storeButton2.sprite.height * 0.1f;
            storeButton2Title.scale = 0.8f;

            FLabel storeButton2Description = new FLabel(Main.instance.kFontName, purchaseItem2.localizedDescription);
            storeButton2.AddChild(storeButton2Description);
            storeButton2Description.alignment = FLabelAlignment.Left;
            storeButton2Description.x -= storeButton2.sprite.width * 0.3f;
            storeButton2Description.y -= storeButton2.sprite.height * 0.115f;
            storeButton2Description.scale = 0.5f;

            FLabel storeButton2Price = new FLabel(Main.instance.kFontName, string.IsNullOrEmpty(purchaseItem2.localizedPriceString) ? "N/A" : purchaseItem2.localizedPriceString);
            storeButton2.AddChild(storeButton2Price);
            storeButton2Price.x = ((storeButton2.sprite.width / 2.0f) * -1) + (storeButton2.sprite.width * 0.865f);
            storeButton2Price.scale = 0.8f;

            // Item 3
            buttonY = Main.instance.halfHeight - (buttonHeight * 0.5f);

            PurchasableItem purchaseItem3 = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coin3");

            FButton storeButton3 = new FButton("StoreButton1");
            AddChild(storeButton3);
            storeButton3.x = Futile.screen.halfWidth;
            storeButton3.y = buttonY;
            storeButton3.SignalRelease += HandleItem3ButtonPressed;

            FSprite icon3 = new FSprite("DoubleCoin");
            storeButton3.AddChild(icon3);
            icon3.x -= (storeButton3.sprite.width / 2.0f) - (icon3.width / 2.0f) - (Futile.screen.width * 0.02f);

            FLabel storeButton3Title = new FLabel(Main.instance.kFontName, GetProductTitle(purchaseItem3));
            storeButton3.AddChild(storeButton3Title);
            storeButton3Title.alignment = FLabelAlignment.Left;
            storeButton3Title.x -= storeButton3.sprite.width * 0.3f;
            storeButton3Title.y = storeButton3.sprite.height * 0.1f;
            storeButton3Title.scale = 0.8f;

            FLabel storeButton3Description = new FLabel(Main.instance.kFontName, purchaseItem3.localizedDescription);
            storeButton3.AddChild(storeButton3Description);
            storeButton3Description.alignment = FLabelAlignment.Left;
            storeButton3Description.x -= storeButton3.sprite.width * 0.3f;
            storeButton3Description.y -= storeButton3.sprite.height * 0.115f;
            storeButton3Description.scale = 0.5f;

            FLabel storeButton3Price = new FLabel(Main.instance.kFontName, string.IsNullOrEmpty(purchaseItem3.localizedPriceString) ? "N/A" : purchaseItem3.localizedPriceString);
            storeButton3.AddChild(storeButton3Price);
            storeButton3Price.x = ((storeButton3.sprite.width / 2.0f) * -1) + (storeButton3.sprite.width * 0.865f);
            storeButton3Price.scale = 0.8f;

            // Item 5
            buttonY = Main.instance.halfHeight - (buttonHeight * 1.5f);

            PurchasableItem coindoubler = Unibiller.GetPurchasableItemById("com.weltania.commanderduck.coindoubler");

            FButton storeButton5 = new FButton("StoreButton1");
            AddChild(storeButton5);
            storeButton5.x = Futile.screen.halfWidth;
            storeButton5.y = buttonY;
            storeButton5.SignalRelease += HandleItem5ButtonPressed;

            FSprite icon5 = new FSprite("DoubleCoin");
            storeButton5.AddChild(icon5);
            icon5.x -= (storeButton5.sprite.width / 2.0f) - (icon5.width / 2.0f) - (Futile.screen.width * 0.02f);

            FLabel storeButton5Title = new FLabel(Main.instance.kFontName, GetProductTitle(coindoubler));
            storeButton5.AddChild(storeButton5Title);
            storeButton5Title.alignment = FLabelAlignment.Left;
            storeButton5Title.x -= storeButton5.sprite.width * 0.3f;
            storeButton5Title.y = storeButton5.sprite.height * 0.1f;
            storeButton5Title.scale = 0.8f;

            FLabel storeButton5Description = new FLabel(Main.instance.kFontName, coindoubler.localizedDescription);
            storeButton5.AddChild(storeButton5Description);
            storeButton5Description.alignment = FLabelAlignment.Left;
            storeButton5Description.x -= storeButton5.sprite.width * 0.3f;
            storeButton5Description.y -= storeButton5.sprite.height * 0.1f;
            storeButton5Description.scale = 0.5f;

            // Change the price to Active if the player bought it
            string priceString = string.IsNullOrEmpty(coindoubler.localizedPriceString) ? "N/A" : coindoubler.localizedPriceString;
            // GetInt returns 0 for a missing key, so the price stays visible until a completed
            // doubler purchase stores 1.
            if (PlayerPrefs.GetInt("CoinDoubler") == 1)
            {
                priceString = "Active";
            }

            _storeButton5Price = new FLabel(Main.instance.kFontName, priceString);
            storeButton5.AddChild(_storeButton5Price);
            _storeButton5Price.x = ((storeButton5.sprite.width / 2.0f) * -1) + (storeButton5.sprite.width * 0.865f);
            _storeButton5Price.scale = 0.8f;
        }
    }

    /// <summary>
    /// Persists the doubler flag immediately so it survives a restart, then relabels the row, which
    /// also makes its button stop starting new purchases.
    /// </summary>
    private void CoinDoublerPurchased()
    {
        PlayerPrefs.SetInt("CoinDoubler", 1);
        PlayerPrefs.Save();

        _storeButton5Price.text = "Active";
    }

    /// <summary>
    /// Reads the current balance (0 if never stored), adds this pack's 2400 coins, saves right away
    /// and asks Main to refresh its displayed stats. The other coin methods follow the same steps
    /// with 4800, 12000 and 50000.
    /// </summary>
    private void Coin1Purchased()
    {
        int coins = PlayerPrefs.GetInt("Coins");
        coins += 2400;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();
        Main.instance.UpdateStats();
    }

    private void Coin2Purchased()
    {
        int coins = PlayerPrefs.GetInt("Coins");
        coins += 4800;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();
        Main.instance.UpdateStats();
    }

    private void Coin3Purchased()
    {
        int coins = PlayerPrefs.GetInt("Coins");
        coins += 12000;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();
        Main.instance.UpdateStats();
    }

    private void Coin4Purchased()
    {
        int coins = PlayerPrefs.GetInt("Coins");
        coins += 50000;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();
        Main.instance.UpdateStats();
    }

    /// <summary>
    /// Called by Unibiller for each completed purchase while subscribed. The product id selects the
    /// reward, and an id not listed here is ignored without any change to saved data.
    /// </summary>
    private void HandleonPurchaseComplete(PurchasableItem obj)
    {
        switch (obj.Id)
        {
            case "com.weltania.commanderduck.coindoubler":
                CoinDoublerPurchased();
                break;

            case "com.weltania.commanderduck.coin1":
                Coin1Purchased();
                break;

            case "com.weltania.commanderduck.coin2":
                Coin2Purchased();
                break;

            case "com.weltania.commanderduck.coin3":
                Coin3Purchased();
                break;

            case "com.weltania.commanderduck.coin4":
                Coin4Purchased();
                break;
        }
    }

    /// <summary>
    /// Each row handler only asks Unibiller to start the purchase. Coins are granted later in
    /// HandleonPurchaseComplete, not here.
    /// </summary>
    private void HandleItem1ButtonPressed(FButton button)
    {
        Unibiller.initiatePurchase("com.weltania.commanderduck.coin1");
    }

    private void HandleItem2ButtonPressed(FButton button)
    {
        Unibiller.initiatePurchase("com.weltania.commanderduck.coin2");
    }

    private void HandleItem3ButtonPressed(FButton button)
    {
        Unibiller.initiatePurchase("com.weltania.commanderduck.coin3");
    }

    private void HandleItem4ButtonPressed(FButton button)
    {
        Unibiller.initiatePurchase("com.weltania.commanderduck.coin4");
    }

    private void HandleItem5ButtonPressed(FButton button)
    {
        // Once the doubler flag is 1, tapping its row does nothing, so the purchase cannot be
        // started again.
        if (PlayerPrefs.GetInt("CoinDoubler") != 1)
        {
            Unibiller.initiatePurchase("com.weltania.commanderduck.coindoubler");
        }
    }

    private void HandleBackButtonSignalRelease(FButton button)
    {
        // The completion event is static on Unibiller, so it is removed before leaving so that
        // later purchases do not call back into this page. Leaving by the back button is the only
        // path shown that removes it.
        Unibiller.onPurchaseComplete -= HandleonPurchaseComplete;
        Main.instance.PopPage();
    }

    /// <summary>
    /// The resize handler does nothing, so positions computed in Start from the screen size are
    /// kept after a resize or orientation change.
    /// </summary>
    protected void HandleResize(bool wasOrientationChange)
    {

    }

    /// <summary>
    /// The per-frame update handler is registered in the constructor but does no work.
    /// </summary>
    protected void HandleUpdate () 
    {

    }
}
