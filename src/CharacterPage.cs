/*
 * Builds a character-selection screen with three outlined buttons, each carrying a name label, a
 * character picture and a status sprite, and keeps the chosen character and the unlock flags in
 * PlayerPrefs. Start reads the saved selection and unlock flags, lays out the buttons, then calls
 * SetupButtons to swap each status sprite to match that state. Clicking a locked character spends
 * cheese from PlayerPrefs when the balance covers the price; otherwise PromptBuyMoreCheese opens a
 * modal that offers a cheese pack through Unibiller. OnEnter subscribes to purchase completion,
 * and the handler credits the cheese and replays the click for the character recorded in
 * _purchaseCharacter.
 */
using UnityEngine;

public class CharacterPage : Page
{
	/// <summary>
	/// Cached from the Character2Unlocked and Character3Unlocked keys, where 1 means unlocked, so
	/// clicks and SetupButtons need not reread PlayerPrefs.
	/// </summary>
	private bool _character2Unlocked;
	private bool _character3Unlocked;
	/// <summary>
	/// 1, 2 or 3 for Mousy, Molly and Mr. M; read from the Character key in Start and written back
	/// whenever the selection changes.
	/// </summary>
	private int _selectedCharacter;
	
	/// <summary>
	/// Status sprites shown under each character; SetupButtons replaces these objects, so always go
	/// through the field rather than keeping an earlier reference.
	/// </summary>
	private FSprite _mousyPurchaseSprite;
	private FSprite _mollyPurchaseSprite;
	private FSprite _mrmPurchaseSprite;
	
	/// <summary>
	/// Character (2 or 3) whose unlock opened the cheese prompt; zero until a prompt happens, and
	/// read by the purchase handler to retry that unlock.
	/// </summary>
	private int _purchaseCharacter;
	private FContainer _dialog				= new FContainer();
	/// <summary>
	/// Product id chosen by PromptBuyMoreCheese and sent to Unibiller when Buy is pressed.
	/// </summary>
	private string _purchaseId;

	public CharacterPage()
	{
		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}
	
	/// <summary>
	/// Makes the status sprites match _selectedCharacter by replacing each FSprite: it is removed,
	/// recreated with the new element name, re-added to the same parent and moved to the old
	/// position. Mousy is always redrawn as selected or selectable, while Molly and Mr. M switch to
	/// the select image only once unlocked. Requires Start to have created all three sprites inside
	/// their containers.
	/// </summary>
	private void SetupButtons()
	{
		if (_selectedCharacter == 1)
		{
			// Position is captured before removal because the replacement sprite starts at its
			// container's origin.
			Vector2 pos = new Vector2(_mousyPurchaseSprite.x, _mousyPurchaseSprite.y);
			FContainer fc = _mousyPurchaseSprite.container;
			fc.RemoveChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite = new FSprite("SelectedButton");
			fc.AddChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite.x = pos.x;
			_mousyPurchaseSprite.y = pos.y;
		}
		else
		{
			Vector2 pos = new Vector2(_mousyPurchaseSprite.x, _mousyPurchaseSprite.y);
			FContainer fc = _mousyPurchaseSprite.container;
			fc.RemoveChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite = new FSprite("SelectButton");
			fc.AddChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite.x = pos.x;
			_mousyPurchaseSprite.y = pos.y;
		}
		
		if (_selectedCharacter == 2)
		{
			Vector2 pos = new Vector2(_mollyPurchaseSprite.x, _mollyPurchaseSprite.y);
			FContainer fc = _mollyPurchaseSprite.container;
			fc.RemoveChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite = new FSprite("SelectedButton");
			fc.AddChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite.x = pos.x;
			_mollyPurchaseSprite.y = pos.y;
		}
		else if (_character2Unlocked)
		{
			Vector2 pos = new Vector2(_mollyPurchaseSprite.x, _mollyPurchaseSprite.y);
			FContainer fc = _mollyPurchaseSprite.container;
			fc.RemoveChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite = new FSprite("SelectButton");
			fc.AddChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite.x = pos.x;
			_mollyPurchaseSprite.y = pos.y;
		}
		
		if (_selectedCharacter == 3)
		{
			Vector2 pos = new Vector2(_mrmPurchaseSprite.x, _mrmPurchaseSprite.y);
			FContainer fc = _mrmPurchaseSprite.container;
			fc.RemoveChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite = new FSprite("SelectedButton");
			fc.AddChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite.x = pos.x;
			_mrmPurchaseSprite.y = pos.y;
		}
		else if(_character3Unlocked)
		{
			Vector2 pos = new Vector2(_mrmPurchaseSprite.x, _mrmPurchaseSprite.y);
			FContainer fc = _mrmPurchaseSprite.container;
			fc.RemoveChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite = new FSprite("SelectButton");
			fc.AddChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite.x = pos.x;
			_mrmPurchaseSprite.y = pos.y;
		}
	}

	public override void Start()
	{
		// A missing key reads as 0; Main writes a default of 1 for Character before any page is
		// shown.
		_selectedCharacter = PlayerPrefs.GetInt("Character");
		// Only the exact value 1 counts as unlocked.
		_character2Unlocked = PlayerPrefs.GetInt("Character2Unlocked") == 1;
		_character3Unlocked = PlayerPrefs.GetInt("Character3Unlocked") == 1;
		
		FButton backButton = new FButton("BackButton");
		AddChild(backButton);
		// Anchored at the lower left, since Main sets the stage origin to (0,0), with a margin of
		// 2% of the half width and half height.
		backButton.x = backButton.sprite.width / 2 + Futile.screen.halfWidth * 0.02f;
		backButton.y = backButton.sprite.height / 2 + Main.instance.halfHeight * 0.02f;
		backButton.SignalRelease += HandleBackButtonSignalRelease;
		
		FButton mousyButton = new FButton("Outline");
		AddChild(mousyButton);
		// The three cards sit at 18%, 50% and 82% of the screen width, all centred vertically.
		mousyButton.x = Futile.screen.width * 0.18f;
		mousyButton.y = Main.instance.halfHeight;
		mousyButton.SignalRelease += HandleMousyButtonClick;
		
		FLabel mousyLabel = new FLabel("Chalkduster", "Mousy");
		// Children are placed relative to the button centre: label at 80% of the half height
		// above, picture slightly above centre, status sprite at 70% below.
		mousyLabel.y = mousyButton.sprite.height / 2 * 0.8f;
		mousyLabel.scale = 0.7f;
		mousyButton.AddChild(mousyLabel);
		
		FSprite mousyCharacter = new FSprite("MousyMouse");
		mousyButton.AddChild(mousyCharacter);
		mousyCharacter.y = mousyButton.sprite.height / 2 * 0.1f;
		
		_mousyPurchaseSprite = new FSprite("SelectedButton");
		mousyButton.AddChild(_mousyPurchaseSprite);
		_mousyPurchaseSprite.y = mousyButton.sprite.height / 2 * -0.7f;
		
		FButton mollyButton = new FButton("Outline");
		AddChild(mollyButton);
		mollyButton.x = Futile.screen.halfWidth;
		mollyButton.y = Main.instance.halfHeight;
		mollyButton.SignalRelease += HandleMollyButtonClick;
		
		FLabel mollyLabel = new FLabel("Chalkduster", "Molly");
		mollyLabel.y = mollyButton.sprite.height / 2 * 0.8f;
		mollyLabel.scale = 0.7f;
		mollyButton.AddChild(mollyLabel);
		
		FSprite mollyCharacter = new FSprite("MollyMouse");
		mollyButton.AddChild(mollyCharacter);
		mollyCharacter.y = mollyButton.sprite.height / 2 * 0.1f;
		
		// Molly and Mr. M start with purchase images that remain while they are locked;
		// SetupButtons at the end of Start swaps the rest to match the saved state.
		_mollyPurchaseSprite = new FSprite("MollyPurchaseButton");
		mollyButton.AddChild(_mollyPurchaseSprite);
		_mollyPurchaseSprite.y = mollyButton.sprite.height / 2 * -0.7f;
		
		FButton mrMButton = new FButton("Outline");
		AddChild(mrMButton);
		mrMButton.x = Futile.screen.width * 0.82f;
		mrMButton.y = Main.instance.halfHeight;
		mrMButton.SignalRelease += HandleMrMButtonClick;
		
		FLabel mrMLabel = new FLabel("Chalkduster", "Mr. M");
		mrMLabel.y = mrMButton.sprite.height / 2 * 0.8f;
		mrMLabel.scale = 0.7f;
		mrMButton.AddChild(mrMLabel);
		
		FSprite mrMCharacter = new FSprite("RamboMouse");
		mrMButton.AddChild(mrMCharacter);
		mrMCharacter.y = mrMButton.sprite.height / 2 * 0.1f;
		
		_mrmPurchaseSprite = new FSprite("RamboPurchaseButton");
		mrMButton.AddChild(_mrmPurchaseSprite);
		_mrmPurchaseSprite.y = mrMButton.sprite.height / 2 * -0.7f;
		
		
		SetupButtons();
	}
	
	/// <summary>
	/// Builds a modal over the page: a blocker button scaled by 1000 catches touches, a translucent
	/// black overlay dims the page, and a black band 37% of the screen height, centred vertically,
	/// holds the text and buttons.
	/// </summary>
	private void PromptBuyMoreCheese()
	{
		_dialog = new FContainer();
		_dialog.sortZ = 20;
		AddChild(_dialog);
		
		FButton blocker = new FButton("PageIconUnselected");
		blocker.scale = 1000;
		_dialog.AddChild(blocker);
		
		Vector2[] areaPoints = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, Main.instance.height),
			new Vector2(Futile.screen.width, Main.instance.height),
			new Vector2(Futile.screen.width, 0)
		};
		
		WTPolygonData data = new WTPolygonData(areaPoints);
		WTPolygonSprite area = new WTPolygonSprite(data);
		area.color = Color.black;
		area.alpha = 0.59f;
		
		_dialog.AddChild(area);
		
		Vector2[] dialogPoints = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, Main.instance.height * 0.37f),
			new Vector2(Futile.screen.width, Main.instance.height * 0.37f),
			new Vector2(Futile.screen.width, 0)
		};
		
		WTPolygonData dialogData = new WTPolygonData(dialogPoints);
		WTPolygonSprite dialogArea = new WTPolygonSprite(dialogData);
		dialogArea.x = 0;
		// The band's bottom is half its height below centre; on a 640-high screen that is 320 -
		// 118.4 = 201.6.
		dialogArea.y = Main.instance.halfHeight - Main.instance.height * 0.37f / 2;
		dialogArea.color = Color.black;
		
		_dialog.AddChild(dialogArea);
		
		FLabel dialogLabel = new FLabel("Chalkduster", "Not enough cheese!");
		dialogLabel.x = Futile.screen.halfWidth;
		// The title sits one text height below the band's top edge, 320 + 118.4 on a 640-high
		// screen.
		dialogLabel.y = Main.instance.halfHeight + Main.instance.height * 0.37f / 2 - dialogLabel.textRect.height;
		dialogLabel.scale = 0.75f;
		
		_dialog.AddChild(dialogLabel);
		
		int currentCheese = PlayerPrefs.GetInt("Cheese");
		// Price defaults to 1200 and the switch only raises it for character 3, matching what the
		// click handlers charge.
		int cheeseNeeded = 1200;
		
		_purchaseId = "com.weltania.amazingescape.cheese1";
		
		switch(_purchaseCharacter)
		{
		case 2:
			cheeseNeeded = 1200;
			break;
		case 3:
			cheeseNeeded = 2400;
			break;
		}
		
		// With 500 cheese, Mr. M leaves a deficit of 2400 - 500 = 1900, above 1200, so the second
		// pack id replaces the default; with 1500 cheese the deficit is 900 and the first pack
		// stays. Molly always gets the first pack.
		int deficit = cheeseNeeded - currentCheese;
		if (_purchaseCharacter == 3)
		{
			if (deficit > 1200)
			{
				_purchaseId = "com.weltania.amazingescape.cheese2";
			}
		}
		
		// The localized price shown in the prompt comes from the item Unibiller returns for this
		// id.
		PurchasableItem item = Unibiller.GetPurchasableItemById (_purchaseId);
		
		FLabel cheeseLabel = new FLabel("Chalkduster", string.Format("You need {0} more cheese to complete your purchase.\nBuy {1} cheese for {2}?", deficit, cheeseNeeded, item.localizedPriceString));
		cheeseLabel.x = Futile.screen.halfWidth;
		cheeseLabel.y = Main.instance.halfHeight;
		cheeseLabel.scale = 0.6f;
		
		_dialog.AddChild(cheeseLabel);
		
		
		
		
		
		FButton yesButton = new FButton("BlankRectangleButton");
		yesButton.x = Futile.screen.halfWidth - yesButton.sprite.width;
		// Buy sits one button width left of centre and Cancel one width right, just above 37% of
		// the screen height, inside the lower part of the band.
		yesButton.y = Main.instance.height * 0.37f + yesButton.sprite.height / 4;
		_dialog.AddChild(yesButton);
		yesButton.SignalRelease += HandleBuyMoreCheeseButtonClick;
		
		FLabel yesLabel = new FLabel("Chalkduster", "Buy");
		yesLabel.scale = 0.8f;
		yesButton.AddChild(yesLabel);
		
		FButton noButton = new FButton("BlankRectangleButton");
		noButton.x = Futile.screen.halfWidth + noButton.sprite.width;
		noButton.y = Main.instance.height * 0.37f + noButton.sprite.height / 4;
		_dialog.AddChild(noButton);
		noButton.SignalRelease += HandleCancelBuyMoreCheeseButtonClick;
		
		
		
		FLabel noLabel = new FLabel("Chalkduster", "Cancel");
		noLabel.scale = 0.8f;
		noButton.AddChild(noLabel);
	}
	
	/// <summary>
	/// Every dialog element is a child of _dialog, so one removal dismisses it all;
	/// _purchaseCharacter stays set.
	/// </summary>
	private void HandleCancelBuyMoreCheeseButtonClick (FButton button)
	{
		RemoveChild(_dialog);
		_dialog = null;
	}
	
	/// <summary>
	/// The dialog is dismissed before the purchase starts; the cheese is credited later in
	/// HandleonPurchaseComplete when Unibiller reports completion.
	/// </summary>
	private void HandleBuyMoreCheeseButtonClick (FButton button)
	{
		RemoveChild(_dialog);
		_dialog = null;
		
		Unibiller.initiatePurchase(_purchaseId);
	}
	
	/// <summary>
	/// Mousy needs no unlock, so a click only changes and saves the selection when it differs.
	/// </summary>
	private void HandleMousyButtonClick (FButton button)
	{
		if (_selectedCharacter != 1)
		{
			_selectedCharacter = 1;
			SetupButtons();
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// An unlocked, unselected Molly becomes selected; a locked Molly is bought for 1200 cheese
	/// when the balance allows, unlocking, selecting and saving in one PlayerPrefs.Save; otherwise
	/// the prompt opens. Clicking an already selected Molly does nothing. The purchase handler
	/// calls this with a null button, which is never read.
	/// </summary>
	private void HandleMollyButtonClick (FButton button)
	{
		if (_selectedCharacter != 2 && _character2Unlocked)
		{
			_selectedCharacter = 2;
			SetupButtons();
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
		else if(!_character2Unlocked)
		{
			int cheese = PlayerPrefs.GetInt("Cheese");
			
			if (cheese >= 1200)
			{
				_character2Unlocked = true;
				_selectedCharacter = 2;
				SetupButtons();
				// For example 1500 cheese leaves 300 after the unlock.
				cheese-=1200;
				
				PlayerPrefs.SetInt("Cheese", cheese);
				PlayerPrefs.SetInt("Character2Unlocked", 1);
				PlayerPrefs.SetInt("Character", _selectedCharacter);
				PlayerPrefs.Save();
				// Refreshes Main's coin label after the stored values change.
				Main.instance.UpdateStats();
			}
			else
			{
				_purchaseCharacter = 2;
				PromptBuyMoreCheese();
			}
		}
	}
	
	/// <summary>
	/// Same flow as the Molly handler, with a price of 2400 cheese and the Character3Unlocked key.
	/// </summary>
	private void HandleMrMButtonClick (FButton button)
	{
		if (_selectedCharacter != 3 && _character3Unlocked)
		{
			_selectedCharacter = 3;
			SetupButtons();
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
		else if(!_character3Unlocked)
		{
			int cheese = PlayerPrefs.GetInt("Cheese");
			
			if (cheese >= 2400)
			{
				_character3Unlocked = true;
				_selectedCharacter = 3;
				SetupButtons();
				cheese-=2400;
				
				PlayerPrefs.SetInt("Cheese", cheese);
				PlayerPrefs.SetInt("Character3Unlocked", 1);
				PlayerPrefs.SetInt("Character", _selectedCharacter);
				PlayerPrefs.Save();
				Main.instance.UpdateStats();
			}
			else
			{
				_purchaseCharacter = 3;
				PromptBuyMoreCheese();
			}
		}
	}
	
	private void HandleBackButtonSignalRelease (FButton button)
	{
		// Removes the purchase listener added in OnEnter before leaving, so purchases completed
		// afterwards do not reach this page.
		Unibiller.onPurchaseComplete -= HandleonPurchaseComplete;
		
		// MainPage replaces the page stack in GoToPage, which takes this page off the stage.
		Main.instance.GoToPage(PageType.MainPage);
	}
	
	protected void HandleResize (bool wasOrientationChange)
	{
	}
	
	protected void HandleUpdate ()
	{
	}
	
	public override void OnEnter ()
	{
		// Main calls OnEnter after Start when the page is pushed, and again when PopPage restores
		// it.
		Unibiller.onPurchaseComplete += HandleonPurchaseComplete;
	}

	/// <summary>
	/// Credits 1200 cheese for the first pack id or 4000 for the second, saves and refreshes stats,
	/// then replays the click for the character that opened the prompt. If the balance now covers
	/// the price, that click completes the unlock; if not, the prompt opens again. Other ids are
	/// ignored.
	/// </summary>
	private void HandleonPurchaseComplete (PurchasableItem obj)
	{
		int cheese = PlayerPrefs.GetInt("Cheese");
		
		switch(obj.Id)
		{
		case "com.weltania.amazingescape.cheese1":
			cheese+= 1200;
			
			PlayerPrefs.SetInt("Cheese", cheese);
			PlayerPrefs.Save();
			Main.instance.UpdateStats();
			
			if (_purchaseCharacter > 0)
			{
				switch(_purchaseCharacter)
				{
				case 2:
					HandleMollyButtonClick(null);
					break;
				case 3:
					HandleMrMButtonClick(null);
					break;
				}
			}
		break;
		case "com.weltania.amazingescape.cheese2":
			cheese+= 4000;
			
			PlayerPrefs.SetInt("Cheese", cheese);
			PlayerPrefs.Save();
			Main.instance.UpdateStats();
			
			if (_purchaseCharacter > 0)
			{
				switch(_purchaseCharacter)
				{
				case 2:
					HandleMollyButtonClick(null);
					break;
				case 3:
					HandleMrMButtonClick(null);
					break;
				}
			}
		break;
		}
	}
}
