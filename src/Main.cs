/*
 * Starts the game as a Unity MonoBehaviour: it seeds default PlayerPrefs, initialises the ad,
 * game-services, billing and Twitter plugins, configures Futile resolution levels and atlases,
 * tiles the background and builds the store button, coin counter and More button. It then runs
 * navigation: GoToPage either replaces the current page or hides it and pushes the new one onto
 * _pages, and PopPage returns to the page beneath. Both set HUD visibility and call OnEnter. The
 * static instance set in Start gives pages screen sizes, UpdateStats and GoToPage. It also shows
 * the Android quit dialog, rate-limits game-over ads and posts tweets after login.
 */
using System.Collections.Generic;
using UnityEngine;

using Prime31;

public class Main : MonoBehaviour {
	
	public string kFontName = "Grinched";
	/// <summary>
	/// Screen dimensions copied from Futile.screen in Start once Futile is initialised; pages read
	/// them through instance.
	/// </summary>
	[HideInInspector]public float width;
	[HideInInspector]public float height;
	[HideInInspector]public float halfWidth;
	[HideInInspector]public float halfHeight;
	
	/// <summary>
	/// Fraction of the screen height used by the quit dialog's band.
	/// </summary>
	private static float kDialogHeight = 0.6f;
	/// <summary>
	/// Assigned in Start and null before that, so nothing may use it earlier.
	/// </summary>
	public static Main	instance								= null;
	
	public static string kAppName = "Commander Duck";
	
	/// <summary>
	/// Ads at the "Game dialog" location show only on every fourth call; see ShowAd.
	/// </summary>
	private static int kGameOverAdFrequency = 4;
	/// <summary>
	/// Stack of live pages; after PopPage the last element becomes the current page.
	/// </summary>
	private List<Page>	_pages		= new List<Page>();
	private Page		_currentPage;
	public Page CurrentPage
	{
		get{ return _currentPage; }
	}
	
	private FSprite 			_coin;
	private FLabel				_coinLabel;
	
	private FButton				_storeButton;
	/// <summary>
	/// Kept between TweetMessage and the login callback so the text survives the login dialog.
	/// </summary>
	private string				_tweetMessage		= string.Empty;
	/// <summary>
	/// Non-null while the quit dialog is open; PromptQuit uses it to avoid opening a second one.
	/// </summary>
	private FContainer			_dialog;
	private int					_gameOverCount;
	
	private FButton				_moreButton;
	
	/// <summary>
	/// Subscribed here and removed in OnDisable, so the handler tracks the component's enabled
	/// state.
	/// </summary>
	void OnEnable()
	{
		
		// Listen to some twitter events
		TwitterManager.loginSucceededEvent += twitterLoginSucceeded;
	}
	
	
	void OnDisable()
	{
		// Remove all the event handlers
		TwitterManager.loginSucceededEvent -= twitterLoginSucceeded;
		
	}
	
	/// <summary>
	/// Disabling also shrinks the hit rectangle to zero size and enabling restores it to the
	/// sprite's texture rect; it acts only on an actual state change and ignores null.
	/// </summary>
	private void EnableButton(FButton button, bool enabled)
	{
		if(button != null){
			if(enabled && !button.isEnabled){
				button.hitRect = button.sprite.textureRect;
				button.isEnabled = enabled;
			}
			else if(!enabled && button.isEnabled){
				button.hitRect = new Rect(0,0,0,0);
				button.isEnabled = enabled;
			}
		}
	}
	
	void OnGUI()
	{
		// Runs on every GUI event and passes true each time, so the page and both HUD buttons stay
		// enabled.
		bool enabled = true;
		
		if(_currentPage != null)
			_currentPage.Enabled(enabled);
		
		EnableButton(_moreButton, enabled);
		EnableButton(_storeButton, enabled);
	}
	
	public void Update()
    {
		// The Android back button arrives as the Escape key.
		if(Application.platform == RuntimePlatform.Android)
	        if(Input.GetKeyUp(KeyCode.Escape))
				PromptQuit();
	}
	
	/// <summary>
	/// Writes a default only for keys not yet present, so existing progress is kept; Character
	/// defaults to 1.
	/// </summary>
	private void SetupPlayerPrefs()
	{
		if(!PlayerPrefs.HasKey("SoundEnabled")){
			PlayerPrefs.SetInt("SoundEnabled", 1);
			PlayerPrefs.Save();
		}	
		
		if(!PlayerPrefs.HasKey("Character")){
			PlayerPrefs.SetInt("Character", 1);
			PlayerPrefs.Save();
		}
		
		
		if(!PlayerPrefs.HasKey("Coins")){
			PlayerPrefs.SetInt("Coins", 0);
			PlayerPrefs.Save();
		}
		
		if(!PlayerPrefs.HasKey("HighScore")){
			PlayerPrefs.SetInt("HighScore", 0);
			PlayerPrefs.Save();
		}
		
		if(!PlayerPrefs.HasKey("InvisiblePowerups")){
			PlayerPrefs.SetInt("InvisiblePowerups", 0);
			PlayerPrefs.Save();
		}
		
		if(!PlayerPrefs.HasKey("RevivePowerups")){
			PlayerPrefs.SetInt("RevivePowerups", 0);
			PlayerPrefs.Save();
		}
		
		if(!PlayerPrefs.HasKey("CoinDoubler")){
			PlayerPrefs.SetInt("CoinDoubler", 0);
			PlayerPrefs.Save();
		}
	}
	
	private void Start()
	{
		// Assigned first because later steps, such as the background loop and HUD layout, read
		// instance.
		instance = this;
		
		SetupPlayerPrefs();
		
		string chartBoostAppId		= "YOUR_CHARTBOOST_APP_ID";
		string chartBoostAppSecret	= "YOUR_CHARTBOOST_APP_SIGNATURE";
		
		Chartboost.init( chartBoostAppId, chartBoostAppSecret, "YOUR_CHARTBOOST_ANDROID_APP_ID", "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE", true );
		PlayGameServices.init( "YOUR_PLAY_GAMES_CLIENT_ID", true, true, true );
		
		Unibiller.onBillerReady += this.onInitialised;
		Unibiller.Initialise();
		
		TwitterCombo.init( "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET" );
		
		FutileParams fparams = new FutileParams(true, true, false, false);
		
		// Each level pairs a screen length with display scale, resource scale and asset suffix;
		// the three middle levels share the _scale2 assets.
		fparams.AddResolutionLevel(480.0f	,1.0f		,1.0f	,"_scale1");
		fparams.AddResolutionLevel(960.0f	,2.0f		,2.0f	,"_scale2");
		fparams.AddResolutionLevel(1024.0f	,2.0f		,2.0f	,"_scale2");
		fparams.AddResolutionLevel(1280.0f	,2.0f		,2.0f	,"_scale2");
		fparams.AddResolutionLevel(2048.0f	,4.0f		,4.0f	,"_scale4");
		
		// Origin (0,0) puts the stage origin at the bottom-left corner, which all layouts here and
		// in the pages assume.
		fparams.origin = new Vector2(0.0f, 0.0f);
		
		Futile.instance.Init(fparams);
		
		Futile.atlasManager.LoadAtlas("Atlases/UI");
		Futile.atlasManager.LoadAtlas("Atlases/UIFonts");
		Futile.atlasManager.LoadAtlas("Atlases/Twirliebird");
		Futile.atlasManager.LoadAtlas("Atlases/Location1");
		
		// Adding the resource suffix picks the font data that matches the chosen resolution level.
		Futile.atlasManager.LoadFont(kFontName, kFontName + Futile.resourceSuffix, "Atlases/" + kFontName + Futile.resourceSuffix, 0, 0);

		
		// Turns on z-sorting so sortZ values, such as -2 for tiles and 20 for the store button,
		// decide draw order.
		Futile.stage.shouldSortByZ = true;
		
		width = Futile.screen.width;
		height = Futile.screen.height;
		halfWidth = Futile.screen.halfWidth;
		halfHeight = Futile.screen.halfHeight;
		
		float x = 0;
		float orgX = x;
		float y = 0;
		
		FSprite bgSprite = new FSprite("BackgroundTile");
		// Tiles rows from the bottom-left until a row's centre passes height + 100. A row ends
		// once the next tile's left edge would be past the screen width: 200-wide tiles on a
		// 480-wide screen go at 100, 300 and 500, then the next edge, 600 - 100 = 500, ends the
		// row.
		while (y <= instance.height + 100)
		{
			if (bgSprite != null)
				bgSprite = new FSprite("BackgroundTile");
			
			bgSprite.sortZ = -2;
			Futile.stage.AddChild(bgSprite);
			
			// x equals orgX only at a row start, where the tile shifts half a width so its left
			// edge meets x; y gets the half-height offset only on the first row.
			if (x == orgX)
			{
				x += bgSprite.width / 2;
				
				if (y == 0)
					y = bgSprite.height / 2;
			}
			
			bgSprite.x = x;
			bgSprite.y = y;
			
			x += bgSprite.width;
			
			if (x - bgSprite.width / 2 > Futile.screen.width)
			{
				x = orgX;
				y += bgSprite.height;
			}
		}
		
		
		
		_storeButton = new FButton("StoreButton");
		Futile.stage.AddChild(_storeButton);
		_storeButton.x = _storeButton.sprite.textureRect.width / 2;
		// Store button sits in the top-left corner; the coin uses sortZ 21 to draw over it.
		_storeButton.y = Main.instance.height - _storeButton.sprite.textureRect.height / 2;
		_storeButton.sortZ = 20;
		_storeButton.SignalRelease += Handle_storeButtonSignalRelease;
		
		
		_coin = new FSprite("Coin_02");
		Futile.stage.AddChild(_coin);
		_coin.scale = 0.5f;
		// The coin is drawn at half size in the store button's lower-right corner.
		_coin.x = _storeButton.x + _storeButton.sprite.width / 2 - _coin.width / 6;
		_coin.y = _storeButton.y - _storeButton.sprite.height / 2 + _coin.height / 1.8f;
		_coin.sortZ = 21;
		
		
		// The counter shows the Coins key, and UpdateStats rewrites it from the same key.
		_coinLabel = new FLabel(kFontName, string.Format("{0}", PlayerPrefs.GetInt("Coins")));
		_coinLabel.alignment = FLabelAlignment.Left;
		Futile.stage.AddChild(_coinLabel);
		_coinLabel.scale = 0.9f;
		_coinLabel.x = _coin.x + _coin.width / 2 + Futile.screen.halfWidth * 0.01f;
		_coinLabel.y = _coin.y - _coinLabel.textRect.height * _coinLabel.scale / 6;
		
		
		
		
		_moreButton = new FButton("BlankRectangleButton");
		// More button in the top-right corner, inset by 2% of its own width on both axes.
		_moreButton.x = Futile.screen.width - _moreButton.sprite.textureRect.width / 2 - _moreButton.sprite.textureRect.width * 0.02f;
		_moreButton.y = Main.instance.height - _moreButton.sprite.textureRect.height / 2 - _moreButton.sprite.textureRect.width * 0.02f;
		Futile.stage.AddChild(_moreButton);
		_moreButton.SignalRelease += Handle_moreButtonSignalRelease;
		
		FLabel moreLabel = new FLabel(kFontName, "More");
		moreLabel.scale = 0.8f;
		_moreButton.AddChild(moreLabel);
		
		// Called only after the HUD exists, because GoToPage sets the HUD's visibility.
		GoToPage(PageType.MainPage);
		
		PlayGameServices.authenticate();
	}
	
	private void onInitialised(UnibillState result) {
		
	}
	
	private void Handle_storeButtonSignalRelease (FButton button)
	{
		// Does nothing when already on a store page, so repeated taps don't stack store pages.
		if (!(_currentPage is StorePage || _currentPage is CoinStorePage))
			GoToPage(PageType.StorePage);
	}
	
	private void Handle_moreButtonSignalRelease (FButton button)
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
	}
	
	public void UpdateStats()
	{
		_coinLabel.text = string.Format("{0}", PlayerPrefs.GetInt("Coins"));
	}
	
	
	/// <summary>
	/// Acts only when at least two pages are stacked: it takes the top page off the stage and the
	/// list and shows the one beneath. The HUD is hidden only for GamePage, then the count is
	/// refreshed and OnEnter is called on the restored page.
	/// </summary>
	public void PopPage()
	{
		if (_currentPage != null)
		{
			if (_pages.Count > 1)
			{
				if (_currentPage != null)
					Futile.stage.RemoveChild(_currentPage);
				
				_pages.Remove(_currentPage);
				_currentPage = _pages[_pages.Count - 1];
				_currentPage.isVisible = true;
				
				bool visible = true;
				if (_currentPage is GamePage)
					visible = false;
				
				_storeButton.isVisible = visible;
				_coin.isVisible = visible;
				_coinLabel.isVisible = visible;
				UpdateStats();
				
				_currentPage.OnEnter();
			}
		}
	}
	
	/// <summary>
	/// Main, Game and Info pages replace the current page, removing it from the stage and the
	/// stack. Store, Character and CoinStore pages hide it and push on top, so PopPage can return.
	/// The new page is added to the stage and started before OnEnter; GamePage hides the coin count
	/// and store button.
	/// </summary>
	public void GoToPage(PageType pageType, object data = null, object data2 = null)
	{
		Page newPage = null;
		
		// Coin display
		bool coinVisible = true;
		
		// Clear pages
		bool clearPages = true;
		
		// Hide Store Button
		bool storebuttonVisible = true;
		
		if (pageType == PageType.MainPage)
		{
			newPage = new MainPage();
			// sortZ -1 draws the main page above the background tiles at -2.
			newPage.sortZ = -1;
			
		}
		else if (pageType == PageType.GamePage)
		{
			newPage = new GamePage();
			coinVisible = false;
			storebuttonVisible = false;
		}
		else if (pageType == PageType.InfoPage)
		{
			newPage = new InfoPage();
		}
		else if (pageType == PageType.StorePage)
		{
			newPage = new StorePage();
			clearPages = false;
		}
		else if (pageType == PageType.CharacterPage)
		{
			
			newPage = new CharacterPage();
			clearPages = false;
		}
		else if (pageType == PageType.CoinStorePage)
		{
			newPage = new CoinStorePage();
			clearPages = false;
		}
		
		// An unknown page type leaves newPage null, so both branches are skipped and the current
		// page stays.
		if (clearPages && newPage != null)
		{
			if (_currentPage != null)
			{
				Futile.stage.RemoveChild(_currentPage);
				_pages.Remove(_currentPage);
			}
		}
		else if (!clearPages && newPage != null)
		{
			_currentPage.isVisible = false;
		}
		
		if (newPage != null)
		{
			_currentPage = newPage;
			_pages.Add(_currentPage);
			
			Futile.stage.AddChild(_currentPage);
			
			_currentPage.Start();
		}
		
		
		_coin.isVisible = coinVisible;
		_coinLabel.isVisible = coinVisible;
		_storeButton.isVisible = storebuttonVisible;
		
		UpdateStats();
		
		_currentPage.OnEnter();
	}
	
	
	// Shows the ad
	public void ShowAd(string location)
	{
		// Ad Management
		
		if (location == "Game dialog")
		{
			// The counter increments before the comparison: calls 1 to 3 return early, and the
			// fourth resets it to 0 and shows the ad. Other locations always show.
			if (++_gameOverCount >= kGameOverAdFrequency)
				_gameOverCount = 0;
			else
				return;
		}
			
		Chartboost.showInterstitial( location );
	}
	
	void OnApplicationPause( bool pauseStatus )
	{
		// Only the pause transition is forwarded to the page.
		if( pauseStatus && _currentPage != null )
			_currentPage.Pause();
	}
	
	
	/// <summary>
	/// Pauses the current page and builds a modal: a blocker button, a dimming overlay and a
	/// centred black band kDialogHeight of the screen tall, holding the app name, the question and
	/// No and Yes buttons.
	/// </summary>
	private void PromptQuit()
	{
		if (_dialog != null)
			return;
		
		if (_currentPage != null)
			_currentPage.Pause();
		
		_dialog = new FContainer();
		_dialog.sortZ = 200;
		Futile.stage.AddChild(_dialog);
		
		FButton blocker = new FButton("PageIconUnselected");
		blocker.scale = 1000;
		_dialog.AddChild(blocker);
		
		Vector2[] areaPoints = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, instance.height),
			new Vector2(Futile.screen.width, instance.height),
			new Vector2(Futile.screen.width, 0)
		};
		
		WTPolygonData data = new WTPolygonData(areaPoints);
		WTPolygonSprite area = new WTPolygonSprite(data);
		area.color = Color.black;
		area.alpha = 0.59f;
		
		_dialog.AddChild(area);
		
		Vector2[] dialogPoints = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, 0)
		};
		
		WTPolygonData dialogData = new WTPolygonData(dialogPoints);
		WTPolygonSprite dialogArea = new WTPolygonSprite(dialogData);
		dialogArea.x = 0;
		dialogArea.y = instance.halfHeight - instance.height * kDialogHeight / 2;
		dialogArea.color = Color.black;
		
		_dialog.AddChild(dialogArea);
		
		FLabel dialogLabel = new FLabel(kFontName, kAppName);
		dialogLabel.x = Futile.screen.halfWidth;
		dialogLabel.y = instance.halfHeight + instance.height * kDialogHeight / 2 - dialogLabel.textRect.height;
		dialogLabel.scale = 0.75f;
		
		_dialog.AddChild(dialogLabel);
		
		FLabel deleteLabel = new FLabel(kFontName, "Do you want to exit?");
		deleteLabel.x = Futile.screen.halfWidth;
		deleteLabel.y = instance.halfHeight;
		deleteLabel.scale = 0.6f;
		
		_dialog.AddChild(deleteLabel);
		
		FButton noButton = new FButton("BlankRectangleButton");
		noButton.x = Futile.screen.halfWidth - noButton.sprite.width;
		// Buttons sit two button heights above the band's bottom edge, which on a 640-high screen
		// is 320 - 192 = 128.
		noButton.y = instance.halfHeight - instance.height * kDialogHeight / 2 + noButton.sprite.height * 2;
		_dialog.AddChild(noButton);
		noButton.SignalRelease += HandleQuitNoButtonClick;
		
		FLabel noLabel = new FLabel(kFontName, "No");
		noLabel.scale = 0.8f;
		noButton.AddChild(noLabel);
		
		FButton yesButton = new FButton("BlankRectangleButton");
		yesButton.x = Futile.screen.halfWidth + yesButton.sprite.width;
		yesButton.y = instance.halfHeight - instance.height * kDialogHeight / 2 + yesButton.sprite.height * 2;
		_dialog.AddChild(yesButton);
		yesButton.SignalRelease += HandleQuitYesButtonClick;
		
		FLabel yesLabel = new FLabel(kFontName, "Yes");
		yesLabel.scale = 0.8f;
		yesButton.AddChild(yesLabel);
	}
	
	private void HandleQuitNoButtonClick (FButton button)
	{
		// Clearing _dialog lets Escape open the dialog again; the page paused in PromptQuit is not
		// resumed here.
		Futile.stage.RemoveChild(_dialog);
		_dialog = null;
	}
	
	private void HandleQuitYesButtonClick (FButton button)
	{
		Application.Quit();
	}
	
	private void twitterLoginSucceeded( string username )
	{
		PostTwitterUpdate();
	}
	
	/// <summary>
	/// When logged out, the message is stored and posted later from twitterLoginSucceeded; when
	/// logged in, it is posted at once.
	/// </summary>
	public void TweetMessage(string message)
	{
		_tweetMessage = message;
		
		if( !TwitterCombo.isLoggedIn() )
			TwitterCombo.showLoginDialog();
		else
			PostTwitterUpdate();
	}
	
	private void PostTwitterUpdate()
	{
        TwitterCombo.postStatusUpdate(_tweetMessage);
		// GamePage is told as soon as the update is requested.
		if (_currentPage is GamePage)
			((GamePage)_currentPage).SuccessfulTweet();
    }
	
	/// <summary>
	/// Only logs the initialisation result.
	/// </summary>
	void OnGameCenterInit( bool success )
	{
		if( success )
		{
			Debug.Log( "OnGameCenterInit: TRUE" );
		}
		else
		{
			Debug.Log( "OnGameCenterInit: FALSE" );
		}
	}
}
