/*
 * Runs one round of a side-scrolling tap-to-flap game. Start builds the HUD, bird and scenery,
 * then a fixed ring of Column objects, and HandleUpdate drives everything each frame while
 * _gameRunning is true. A tap, or the invisibility boost button, calls StartGame once and FlapBird
 * each time. UpdatePlayer integrates gravity, and HandleUpdate scrolls clouds, mountains and
 * columns at different speeds, recycles whatever leaves the left edge to the right of the
 * rightmost item, aims and fires column guns, and tests the bird against the floor, obstacles,
 * bullets and coins. Every fatal hit goes through KillBird, whose fall tween ends in the Game Over
 * dialog; pausing and that dialog share DisplayMenuDialog, which clears _gameRunning until
 * RemoveDialog sets it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements FSingleTouchableInterface so that during live play, taps anywhere outside the pause
/// button and dialogs flap the bird.
/// </summary>
public class GamePage : Page, FSingleTouchableInterface
{
	/// <summary>
	/// Selects which button layout DisplayMenuDialog builds; both layouts share the dark band, the
	/// store button and the saved coin total.
	/// </summary>
	enum MenuType
	{
		Pause,
		GameOver
	}
	
	/// <summary>
	/// When true, translucent polygons follow the bird's and obstacles' collision rectangles every
	/// frame. SetupUI, the Column constructor call in SetupGame and HandleUpdate all check it, so
	/// it must not change while the page exists.
	/// </summary>
	private static bool kShowCollissionBodies = false;
	
	#region PRIVATE VARIABLES
	/// <summary>
	/// Seconds of death fall per bird height of distance; KillBird scales it by how far the bird is
	/// above its death floor.
	/// </summary>
	private static float kDeathFallSpeed = 0.15f;
	private static float kStartLabelFadeDuration = 0.5f;
	/// <summary>
	/// Scroll speeds are in column widths per second, which gives parallax: with 128-pixel columns
	/// the mountains move about 19 px/s, the clouds 45 px/s and the ground 243 px/s.
	/// </summary>
	private static float kHorizonSpeed = 0.15f;
	private static float kCloudSpeed = 0.35f;
	private static float kGroundSpeed = 1.9f; // Found using trial and error
	/// <summary>
	/// Seconds for each leg of a moving obstacle's up-and-down ping-pong.
	/// </summary>
	private static float kObsticalSpeed = 2.0f;
	/// <summary>
	/// Extra columns beyond those that fit across the screen, so a recycled column is placed
	/// off-screen before it scrolls in.
	/// </summary>
	private static int kColumnBuffers = 4;
	/// <summary>
	/// Multiplier on piece height, used both for the gap passed to each Column and for the offset
	/// of the top and bottom obstacle rectangles from the obstacle's centre.
	/// </summary>
	private static float kGapFactor = 1.4f;
	/// <summary>
	/// With 4, four recycled columns without an obstacle pass between obstacle columns; the counter
	/// logic is in HandleUpdate.
	/// </summary>
	private static int kObsticalGap = 4; // How many column indexes before obstical
	/// <summary>
	/// Gravity is in pixels per second squared and flap velocity in pixels per second. After a flap
	/// the bird rises for 400/1500 ≈ 0.27 s and climbs about 400²/(2·1500) ≈ 53 pixels before it
	/// falls.
	/// </summary>
	private static float kGravity = -1500f;
	private static float kImpulse = 400f;
	/// <summary>
	/// Delay between each one-point step of the Game Over score count-up.
	/// </summary>
	private static float kScoreDisplayDelay = 0.15f;
	/// <summary>
	/// Flight time of each coin sprite from the HUD to the dialog's coin total; there is one flight
	/// per coin.
	/// </summary>
	private static float kCoinAwardTime = 0.05f;
	/// <summary>
	/// Seconds of invisibility before the flicker starts, for the pre-game boost and for revive
	/// respectively.
	/// </summary>
	private static float kBoostInvisibleDuration = 10f;
	private static float kReviveInvisibleDuration = 1.5f;
	/// <summary>
	/// Fraction of screen height covered by the centred black dialog band. With a 640-pixel height
	/// the band is 384 pixels tall and starts at y = 128.
	/// </summary>
	private static float kDialogHeight = 0.6f;
	/// <summary>
	/// Each frame a bullet moves by BulletVelocity × this × dt. BulletVelocity is the full offset
	/// to the bird, so a shot reaches its aim point in 1/2 s whatever the distance.
	/// </summary>
	private static float kBulletSpeed = 2.0f;
	
	private bool _isSoundOn = true;
	
	private Twirliebird _bird;
	
	private FButton _pauseButton;
	
	/// <summary>
	/// False while a menu is open or after death; HandleUpdate and touch handling do nothing while
	/// it is false.
	/// </summary>
	private bool _gameRunning;
	private FContainer _menuDialog;
	private FButton _soundOnButton;
	private FButton _soundOffButton;
	/// <summary>
	/// Coins picked up this round. During the Game Over tally it counts down to zero as coins fly
	/// to the dialog.
	/// </summary>
	private int _coinsCollected = 0;

	private FButton _storeButton;
	private FButton _levelsButton;
	private FButton _restartButton;
	private FButton _playButton;
	private FLabel _coinCountLabel;
	private FLabel _obsticalCountLabel;
	private int _obsticalsPassed;
	/// <summary>
	/// Ground hit area in stage coordinates: the full screen width and the ground sprite's height,
	/// starting at y = 0.
	/// </summary>
	private Rect _floor;
	public WTPolygonSprite _birdCollisionBox;
	/// <summary>
	/// Frame time cached once per update and used by UpdatePlayer and by all scrolling, so every
	/// motion scales with the same step.
	/// </summary>
	private float _dt;
	private Vector2 _playerVelocity;
	/// <summary>
	/// False until the first tap or boost. Before that the bird bobs in place, physics is skipped
	/// and no obstacles are spawned.
	/// </summary>
	private bool _gameStarted = false;
	/// <summary>
	/// Fixed ring of ground columns. Each one is reused by moving it to the right end when it
	/// scrolls off the left.
	/// </summary>
	private Column[] _columns;
	/// <summary>
	/// Index of the rightmost column, which anchors the next recycled one.
	/// </summary>
	private int _lastColumnIndex = 0;
	/// <summary>
	/// -1 means no obstacle has been placed yet, so the first column recycled after the start gets
	/// one immediately. Otherwise it counts recycled columns since the last obstacle.
	/// </summary>
	private int _obsticalGapCount = -1;
	/// <summary>
	/// Counts coin-bearing obstacles; HandleUpdate uses it to decide when to pick a random coin
	/// type.
	/// </summary>
	private int _coinRandomCount = 0;
	/// <summary>
	/// Array index of the most recent obstacle column, used to place ground gaps next to it.
	/// </summary>
	private int _lastObsticalIndex = -1;
	private FLabel _getReadyLabel;
	private FLabel _getReadyTapToStartLabel;
	/// <summary>
	/// Idle bobbing tween shown before the game starts; StartGame destroys it.
	/// </summary>
	private TweenChain _birdChain;
	private List<FSprite> _horizonSprites;
	/// <summary>
	/// Index of the rightmost mountain sprite. A sprite that leaves the screen is placed after it
	/// and becomes the new rightmost.
	/// </summary>
	private int _lastHorizonSpriteIndex = -1;
	private List<FSprite> _cloudSprites;
	/// <summary>
	/// Same role as the mountain index, for the cloud sprites.
	/// </summary>
	private int _lastCloudSpriteIndex = -1;
	private FButton _leaderboardButton;
	private FButton _tweetButton;
	private FButton _reviveButton;
	private FLabel _gameOverCoinLabel;
	private FLabel _scoreLabelValue;
	/// <summary>
	/// Values currently shown in the Game Over dialog while the coin and score count-ups run.
	/// </summary>
	private int _gameOverCoinCount;
	private int _gameOverObsticalCount;
	/// <summary>
	/// Start point that each awarded coin sprite is reset to before its next flight.
	/// </summary>
	private Vector2 _coinOrgPos;
	private FSprite _gameOverCoinSprite;
	private FButton _boostInvisible;
	/// <summary>
	/// Overlay for the purchase prompt or the tweet confirmation; only one of them is tracked at a
	/// time.
	/// </summary>
	private FContainer _dialog;
	private int _freeCoinCount = 0;
	private FAnimatedSprite _animatedFeatherExplosion;
	#endregion
	
	#region CONSTRUCTOR
	/// <summary>
	/// Registers for single touches, per-frame updates and resizes; the scene itself is built
	/// later, in Start.
	/// </summary>
	public GamePage()
	{
		this.EnableSingleTouch();
		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}
	#endregion
	
	#region INTERFACE METHODS
	/// <summary>
	/// Claims a touch only during live play. It returns false when a dialog is up, the game is
	/// stopped or the touch falls inside the pause button sprite, leaving those touches to the
	/// buttons. The first claimed touch starts the game, and every claimed touch flaps.
	/// </summary>
	bool FSingleTouchableInterface.HandleSingleTouchBegan( FTouch touch )
	{
		if (_menuDialog != null || !_gameRunning)
			return false;
		
		if (_pauseButton.sprite.textureRect.Contains(_pauseButton.GlobalToLocal(touch.position))) 
			return false;
		
		if (!_gameStarted)
			StartGame();
		
		FlapBird();
		return true;
	}
	
	void FSingleTouchableInterface.HandleSingleTouchMoved( FTouch touch ) {}
   	void FSingleTouchableInterface.HandleSingleTouchEnded( FTouch touch ) {}
   	void FSingleTouchableInterface.HandleSingleTouchCanceled( FTouch touch ) {}
   
   int FSingleTouchableInterface.touchPriority { get { return 100; } }
	#endregion
	
	#region OVERRIDES	
	/// <summary>
	/// Z sorting is turned on so the sortZ values layer the scene: mountains 1, clouds 2, columns
	/// 6, bird, bullets and boost button 7, debug box and explosion 8, HUD 10 and dialogs 20.
	/// </summary>
	public override void Start()
	{
		this.shouldSortByZ = true;
		
		// SetupUI must run first, because SetupGame copies the bird's sortZ onto each bullet and
		// fills the sprite lists that SetupUI creates.
		SetupUI();
		SetupGame();
	}
	#endregion
	
	#region UI SETUP	
	/// <summary>
	/// Resets round state and builds the fixed HUD, bird, explosion, start labels, boost button and
	/// idle animation. It also reads the sound preference; a missing key reads as 0, so sound
	/// starts off.
	/// </summary>
	private void SetupUI()
	{
		_coinsCollected = 0;
		_gameRunning = true;
		_isSoundOn = PlayerPrefs.GetInt("SoundEnabled") == 1;
		
		// Game flags
		_obsticalGapCount = -1;
		_coinRandomCount = 0;
		_lastObsticalIndex = -1;
		_gameStarted = false;
		_horizonSprites = new List<FSprite>();
		_lastHorizonSpriteIndex = -1;
		_cloudSprites = new List<FSprite>();
		_lastCloudSpriteIndex = -1;
		
		#region Background
		// Tiles the background row by row. The first tile of each row is centred half a tile in,
		// and later tiles step one width to the right. A new row starts once a tile's left edge
		// passes the screen width, and rows continue until y passes the screen height plus 100.
		float startX = 0.0f;
		float xPos = startX;
		float yPos = 0.0f;
		FSprite bgSprite = new FSprite("Background_01");
		while (yPos <= Main.instance.height + 100) {
			if (bgSprite != null)
				bgSprite = new FSprite("Background_01");
			this.AddChild(bgSprite);
			
			// Only the first tile of the first row raises y to half a tile, so that row sits flush
			// with the bottom.
			if (xPos == startX) {
				xPos += (bgSprite.width / 2);
				if (yPos == 0)
					yPos = (bgSprite.height / 2);
			}
			
			bgSprite.x = xPos;
			bgSprite.y = yPos;
			xPos += bgSprite.width;
			if (xPos - bgSprite.width / 2 > Futile.screen.width) {
				xPos = startX;
				yPos += bgSprite.height;
			}
		}
		#endregion
		
	    _pauseButton = new FButton("PauseButton");
	    // Pins the pause button to the top-right corner by offsetting its centre by half its
	    // texture size in each direction.
	    _pauseButton.x = Futile.screen.width - (_pauseButton.sprite.textureRect.width / 2);
	    _pauseButton.y = Main.instance.height - (_pauseButton.sprite.textureRect.height / 2);
	    _pauseButton.SignalRelease += (button) => HandlePauseButtonSignalRelease(button);
	    _pauseButton.sortZ = 10f;
	    this.AddChild(_pauseButton);
	
		// Coin
	    FSprite coinSprite = new FSprite("Coin_02");
		coinSprite.scale = 0.5f;
	    // The HUD coin sits in the top-left corner, with a margin of a fifth of its own size.
	    coinSprite.x = coinSprite.width / 2 + (coinSprite.width * 0.2f);
	    coinSprite.y = Main.instance.height - (coinSprite.height / 2) - (coinSprite.height * 0.2f);
	    coinSprite.sortZ = 10f;
	    this.AddChild(coinSprite);
		
		// Obstical Count
	    _obsticalCountLabel = new FLabel(Main.instance.kFontName, _obsticalsPassed.ToString());
		_obsticalCountLabel.alignment = FLabelAlignment.Center;
		_obsticalCountLabel.scale = 2.0f;
	    _obsticalCountLabel.x = Futile.screen.halfWidth;
	    _obsticalCountLabel.y = Main.instance.height - (_obsticalCountLabel.textRect.height * 2.5f / 2);
		_obsticalCountLabel.sortZ = 10f;
	    this.AddChild(_obsticalCountLabel);
		
		// Coin Count
	    _coinCountLabel = new FLabel(Main.instance.kFontName, "0");
		_coinCountLabel.alignment = FLabelAlignment.Left;
		_coinCountLabel.scale = 0.9f;
	    // The coin count is left-aligned just right of the coin, separated from it by 1% of half
	    // the screen width.
	    _coinCountLabel.x = coinSprite.x + coinSprite.width / 2 + Futile.screen.halfWidth * 0.01f;
	    _coinCountLabel.y = coinSprite.y - (_coinCountLabel.textRect.height / 6);
	    _coinCountLabel.sortZ = 10f;
	    this.AddChild(_coinCountLabel);
		
		// Bird
		_bird = new Twirliebird("Twirliebird",CharacterState.CharacterStateUp,new Vector2(0,0));
		_bird.sortZ = 7;
		_bird.x = Futile.screen.width / 3;
		_bird.y = Main.instance.halfHeight;
		this.AddChild(_bird);
		_bird.setState(CharacterState.CharacterStateUp, false);
		
		// Draws the bird's first bound rectangle as a green polygon; HandleUpdate redraws it from
		// fresh rectangles every frame.
		if (kShowCollissionBodies)
		{
			// Show collission body
			Rect[] rects = _bird.GetBoundRects();
			Vector2[] pts = new Vector2[] {
				new Vector2(rects[0].x, rects[0].y),
				new Vector2(rects[0].x, rects[0].y + rects[0].height),
				new Vector2(rects[0].x + rects[0].width, rects[0].y + rects[0].height),
				new Vector2(rects[0].x + rects[0].width, rects[0].y)
			};
			_birdCollisionBox = new WTPolygonSprite(new WTPolygonData(pts));
			_birdCollisionBox.color = Color.green;
			_birdCollisionBox.alpha = 0.59f;
			_birdCollisionBox.sortZ = 8f;
			this.AddChild(_birdCollisionBox);
		}
		
		// Animatation
		_animatedFeatherExplosion = new FAnimatedSprite("Explos","Explosion1");
		_animatedFeatherExplosion.x = Futile.screen.halfWidth;
		// This starting position does not matter during play, because KillBird moves the explosion
		// onto the bird before making it visible.
		_animatedFeatherExplosion.y = Main.instance.halfHeight - (Main.instance.halfHeight - ((Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2) + Main.instance.height * kDialogHeight / 2 * 0.04f)) / 2;
		_animatedFeatherExplosion.sortZ = _bird.sortZ + 1;
		this.AddChild(_animatedFeatherExplosion);
		int[] frames = new int[]{1,2,3};
		// Three-frame animation registered under the same name that KillBird plays; the sprite
		// stays hidden until then.
		FAnimation animation = new FAnimation("ion", frames, 100, true);
		_animatedFeatherExplosion.addAnimation(animation);
		_animatedFeatherExplosion.isVisible = false;
		
		// Get Ready Label
		_getReadyLabel = new FLabel(Main.instance.kFontName, "Get Ready!");
		_getReadyLabel.alignment = FLabelAlignment.Center;
		_getReadyLabel.x = Futile.screen.halfWidth;
		// The two start labels are placed two text heights above and below the bird's start
		// height.
		_getReadyLabel.y = _bird.y + _getReadyLabel.textRect.height * 2;
		_getReadyLabel.sortZ = 10f;
		_getReadyLabel.scale = 2f;
		this.AddChild(_getReadyLabel);
		
		// Tap Screen To Start Label
		_getReadyTapToStartLabel = new FLabel(Main.instance.kFontName, "Tap anywhere to Start");
		_getReadyTapToStartLabel.alignment = FLabelAlignment.Center;
		_getReadyTapToStartLabel.x = Futile.screen.halfWidth;
		_getReadyTapToStartLabel.y = _bird.y - _getReadyTapToStartLabel.textRect.height * 2;
		_getReadyTapToStartLabel.sortZ = 10f;
		this.AddChild(_getReadyTapToStartLabel);
		
		// Boost Invisible Button
		_boostInvisible = new FButton("PowerupInvisible2");
		_boostInvisible.sortZ = _bird.sortZ;
		_boostInvisible.x = Futile.screen.halfWidth;
		_boostInvisible.y = Main.instance.halfHeight;
		_boostInvisible.SignalRelease += (button) => HandleBoostInvisibleSignalRelease(button);
		this.AddChild(_boostInvisible);

		// Bird animation
		_birdChain = new TweenChain();
		_birdChain.setIterations(-1, LoopType.PingPong);
		_birdChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("x", _bird.x + _bird.GetSize().width / 12,false).floatProp("y", _bird.y + (_bird.GetSize().height / 8),false),null));
		_birdChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("x", _bird.x - _bird.GetSize().width / 12,false).floatProp("y", _bird.y - (_bird.GetSize().height / 8),false),null));
		_birdChain.play();
	}
	/// <summary>
	/// Plays the flap sound if enabled and forces the Up state. It replaces the vertical velocity
	/// with kImpulse rather than adding to it, so a flap always gives the same lift however fast
	/// the bird was falling.
	/// </summary>
	private void FlapBird()
	{
		if (_isSoundOn)
			FSoundManager.PlaySound("UpFlap");
		
		if (_bird.state != CharacterState.CharacterStateUp)
			_bird.setState(CharacterState.CharacterStateUp, false);
		
		 _playerVelocity = new Vector2(0, kImpulse);
	}
	/// <summary>
	/// Spends one stored invisibility power-up to start the round invisible. With none left (a
	/// missing key reads as 0), it opens the purchase prompt over a pause menu instead.
	/// </summary>
	private void HandleBoostInvisibleSignalRelease(FButton button)
	{
		if (PlayerPrefs.GetInt("InvisiblePowerups") > 0)
		{
			// Decrements and saves the stored count before the power-up takes effect.
			int powerupCount = PlayerPrefs.GetInt("InvisiblePowerups");
			powerupCount--;
			PlayerPrefs.SetInt("InvisiblePowerups", powerupCount);
			PlayerPrefs.Save();
			
			Prime31.PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID_1", true);
			
			// While isInvisible is set, obstacle and bullet hits are ignored, and touching the
			// floor triggers a flap instead of death.
			_bird.isInvisible = true;
			// Both tweens share the bird's power-up tween id. The rotation tween changes nothing
			// visible; it is a timer that ends the power-up after kBoostInvisibleDuration.
			Go.to(_bird, 1.5f, new TweenConfig().setId(Twirliebird.kPowerupTweenId).floatProp("alpha", 0.47f));
			Go.to(_bird, kBoostInvisibleDuration, new TweenConfig().setId(Twirliebird.kPowerupTweenId).floatProp("rotation", 0f).onComplete(EndPowerup));
		
			// StartGame removes this button and fades the start labels, and the flap gives the
			// bird upward velocity straight away.
			StartGame();
			FlapBird();
		}
		else
			PromptPurchasePowerups();
	}
	/// <summary>
	/// Runs when the timer tween ends and flickers the bird's alpha between full and 0.47 for four
	/// ping-pong iterations. Only when the flicker completes does PowerupFinishedCallback clear
	/// invisibility, so protection lasts through the flicker.
	/// </summary>
	private void EndPowerup(AbstractTween tween)
	{
		TweenChain flickerChain = new TweenChain();
		flickerChain.setIterations(4, LoopType.PingPong);
		flickerChain.setOnCompleteHandler(PowerupFinishedCallback);
		flickerChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("alpha", 1f),null));
		flickerChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("alpha", 0.47f),null));
		flickerChain.append(new Tween(_bird, 0.25f, new TweenConfig().floatProp("alpha", 1),null));
		flickerChain.play();
	}
	/// <summary>
	/// Restores full opacity and makes the bird collidable again.
	/// </summary>
	private void PowerupFinishedCallback(AbstractTween tween)
	{
		_bird.alpha = 1;
		_bird.isInvisible = false;
	}
	
	#endregion
	
	#region GAME SETUP
	/// <summary>
	/// Builds the scrolling world: the floor rectangle, the ring of columns and their bullets, and
	/// rows of random mountains and clouds. Each row fills one and a half screen widths, so a
	/// sprite is always ready to scroll in.
	/// </summary>
	private void SetupGame()
	{
		// Ground
		FSprite ground = new FSprite("Ground_01");
		_floor = new Rect(0,0,Futile.screen.width, ground.height);
		
		// Columns
		int columnCount = (int)(Futile.screen.width / ground.width) + kColumnBuffers;
		_columns = new Column[columnCount];
		float xPos = ground.width / 2;
		for (int i = 0; i < columnCount; i++) {
			
			// Columns start half a tile in and abut each other. Reset(false) leaves every column
			// without an obstacle, so the opening stretch is clear.
			_columns[i] = new Column(kShowCollissionBodies,kGapFactor);
			_columns[i].x = xPos;
			_columns[i].y += ground.height / 2;
			_columns[i].sortZ = 6;
			
			AddChild(_columns[i]);
			
			// Each column's bullet is added to the page rather than to the column, so it moves in
			// stage coordinates, independently of its column's scrolling.
			FSprite bullet = _columns[i].Bullet;
			bullet.sortZ = _bird.sortZ;
			AddChild(bullet);
			
			xPos += ground.width;
			_columns[i].Reset(false);
		}
		
		// The last column created is the rightmost one, so recycling starts from it.
		_lastColumnIndex = columnCount - 1;
		
		//Background sprite
		float mountainXPos = 0.0f;
		_lastHorizonSpriteIndex = -1;
		while (mountainXPos < Futile.screen.width * 1.5f) {
			string mountainSpriteName = "Mountain_01";
			// With integer bounds, Random.Range excludes the upper bound, so this picks one of the
			// six mountains evenly.
			switch (UnityEngine.Random.Range(0, 6)) {
				case 0: {
					mountainSpriteName = "Mountain_01";
					break;
				}
				case 1: {
					mountainSpriteName = "Mountain_02";
					break;
				}
				case 2: {
					mountainSpriteName = "Mountain_03";
					break;
				}
				case 3: {
					mountainSpriteName = "Mountain_04";
					break;
				}
				case 4: {
					mountainSpriteName = "Mountain_05";
					break;
				}
				case 5: {
					mountainSpriteName = "Mountain_06";
					break;
				}
			}
			FSprite mountainSprite = new FSprite(mountainSpriteName);
			mountainSprite.x = mountainXPos + (mountainSprite.width / 2);
			// Mountains stand on top of the ground strip.
			mountainSprite.y = ground.height + (mountainSprite.height / 2);
			mountainSprite.sortZ = 1;
			this.AddChild(mountainSprite);
			_horizonSprites.Add(mountainSprite);
			mountainXPos += mountainSprite.width;
			_lastHorizonSpriteIndex++;
		}
		
		//Cloud sprite
		FSprite sample = new FSprite("Mountain_01");
		mountainXPos = 0.0f;
		_lastCloudSpriteIndex = -1;
		while (mountainXPos < Futile.screen.width * 1.5f) {
			string cloudSpriteName = "Cloud_01";
			// Picks 0 to 4 inclusive, one value per cloud sprite.
			switch (UnityEngine.Random.Range(0, 5)) {
				case 0: {
					cloudSpriteName = "Cloud_01";
					break;
				}
				case 1: {
					cloudSpriteName = "Cloud_02";
					break;
				}
				case 2: {
					cloudSpriteName = "Cloud_03";
					break;
				}
				case 3: {
					cloudSpriteName = "Cloud_04";
					break;
				}
				case 4: {
					cloudSpriteName = "Cloud_05";
					break;
				}
			}
			FSprite cloudSprite = new FSprite(cloudSpriteName);
			// Picks a random height between the top of a Mountain_01 standing on the ground and
			// the top of the screen, keeping the whole cloud visible.
			float yPos = UnityEngine.Random.Range(ground.height + sample.height + (cloudSprite.height / 2), Main.instance.height - (cloudSprite.height / 2));
			cloudSprite.x = mountainXPos + (cloudSprite.width / 2);
			cloudSprite.y = yPos;
			cloudSprite.sortZ = 2;
			this.AddChild(cloudSprite);
			_cloudSprites.Add(cloudSprite);
			mountainXPos += cloudSprite.width;
			_lastCloudSpriteIndex++;
		}
	}
	/// <summary>
	/// Hides the start labels once their fade to zero alpha ends.
	/// </summary>
	private void StartLabelFadedFinishedCallback(AbstractTween tween)
	{
		_getReadyLabel.isVisible = false;
		_getReadyTapToStartLabel.isVisible = false;
	}
	#endregion
	
	#region INPUT HANDLERS
    /// <summary>
    /// Ignored once the game is stopped, which also covers the death fall before the Game Over
    /// dialog opens.
    /// </summary>
    private void HandlePauseButtonSignalRelease( FButton button ) 
    {
		if (!_gameRunning)
			return;
		
		DisplayMenuDialog(MenuType.Pause);
    }
	/// <summary>
	/// Builds the modal menu in _menuDialog and pauses play; a second call while a menu is open
	/// does nothing. Both layouts share a dimmed full-screen backdrop, a black band kDialogHeight
	/// tall centred vertically, the store button at the band's top-left with the saved coin total
	/// beside it, and a title. Game Over also tallies the round: achievements, coin transfer into
	/// PlayerPrefs, animated count-ups and a leaderboard submission.
	/// </summary>
	private void DisplayMenuDialog(MenuType menuType, bool skipAd = false)
	{
		if (_menuDialog != null)
			return;
		
		PauseGame();
		
		// Background to block all button presses etc.
	    Vector2[] bgPoints = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Main.instance.height),
			new Vector2(Futile.screen.width, Main.instance.height),
			new Vector2(Futile.screen.width, 0),
		};
		_menuDialog = new FContainer();
		_menuDialog.sortZ = 20;
		this.AddChild(_menuDialog);
		
		WTPolygonSprite bgSprite = new WTPolygonSprite(new WTPolygonData(bgPoints));
		bgSprite.color = Color.black;
		bgSprite.alpha = 0.59f;
		_menuDialog.AddChild(bgSprite);
		
		// Dialog space
		Vector2[] points = new Vector2[] {
			// Top
			new Vector2(0,0),
			new Vector2(0, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, 0),
		};
		WTPolygonSprite topSprite = new WTPolygonSprite(new WTPolygonData(points));
		topSprite.x = 0;
		topSprite.y = Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2;
		topSprite.color = Color.black;
		_menuDialog.AddChild(topSprite);
		
		// Store
		_storeButton = new FButton("StoreButton");
	    _storeButton.x = (_storeButton.sprite.textureRect.width / 2) + (Futile.screen.width * 0.016f);
	    // Takes the top edge of the band, subtracts an inset of 4% of the band's half height, then
	    // lowers the button by half its height so its top edge meets the inset.
	    _storeButton.y = Main.instance.halfHeight + Main.instance.height * kDialogHeight / 2 - (Main.instance.height * kDialogHeight / 2) * 0.04f - (_storeButton.sprite.textureRect.height / 2);
	    _storeButton.SignalRelease += (button) => HandleStoreButtonClicked(button);
	    _menuDialog.AddChild(_storeButton);
		
		// Coin
	    _gameOverCoinSprite = new FSprite("Coin_02");
		_gameOverCoinSprite.scale = 0.5f;
		_menuDialog.AddChild(_gameOverCoinSprite);
	    // The coin icon for the total overlaps the store button's lower-right corner; awarded
	    // coins fly to this sprite.
	    _gameOverCoinSprite.x = _storeButton.x + _storeButton.sprite.width / 2 - (_gameOverCoinSprite.width / 6);
		_gameOverCoinSprite.y = _storeButton.y - (_storeButton.sprite.height / 2) + _gameOverCoinSprite.height / 1.8f;
		
		// Coin Count
	    _gameOverCoinLabel = new FLabel(Main.instance.kFontName, string.Format("{0}",PlayerPrefs.GetInt("Coins")));
		_gameOverCoinLabel.alignment = FLabelAlignment.Left;
		_gameOverCoinLabel.scale = 0.9f;
	    _gameOverCoinLabel.x = _gameOverCoinSprite.x + _gameOverCoinSprite.width / 2 + Futile.screen.halfWidth * 0.01f;
	    _gameOverCoinLabel.y = _gameOverCoinSprite.y - (_gameOverCoinLabel.textRect.height * _gameOverCoinLabel.scale / 6);
	    _menuDialog.AddChild(_gameOverCoinLabel);
		
		string menuTitle = string.Empty;
		switch (menuType)
		{
			case MenuType.Pause:
			{
				menuTitle = "Paused";
				
				// Sound on
			    _soundOnButton = new FButton("SoundOnButton");
			    _soundOnButton.x = (_soundOnButton.sprite.textureRect.width / 2) + (Futile.screen.width * 0.016f);
			    _soundOnButton.y = (_soundOnButton.sprite.textureRect.height / 2) + Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2 + (Main.instance.height * kDialogHeight / 2) * 0.04f;
			    _soundOnButton.SignalRelease += (button) => HandleSoundOnButtonSignalRelease(button);
			    _menuDialog.AddChild(_soundOnButton);
				if (!_isSoundOn)
					_soundOnButton.isVisible = false;
				
				// Sound off
			    _soundOffButton = new FButton("SoundOffButton");
			    _soundOffButton.x = _soundOnButton.x;
			    _soundOffButton.y = _soundOnButton.y;
			    _soundOffButton.SignalRelease += (button) => HandleSoundOffButtonSignalRelease(button);
			    _menuDialog.AddChild(_soundOffButton);
				if (_isSoundOn)
					_soundOffButton.isVisible = false;
				
				// Levels
			    _levelsButton = new FButton("LevelsButton");
			    // Levels, Restart and Play sit in a row across the middle of the band, spaced by a
			    // button width plus 2% of the screen width.
			    _levelsButton.x = Futile.screen.halfWidth - _levelsButton.sprite.textureRect.width - (Futile.screen.width * 0.02f);
			    _levelsButton.y = Main.instance.halfHeight;
			    _levelsButton.SignalRelease += (button) => HandleLevelsButtonSignalRelease(button);
			    _menuDialog.AddChild(_levelsButton);
				
				// Restart
			    _restartButton = new FButton("RestartButton");
			    _restartButton.x = Futile.screen.halfWidth;
			    _restartButton.y = Main.instance.halfHeight;
			    _restartButton.SignalRelease += (button) => HandleRestartButtonSignalRelease(button);
			    _menuDialog.AddChild(_restartButton);
				
				// Play
			   	_playButton = new FButton("SmallPlayButton");
			    _playButton.x = Futile.screen.halfWidth + _playButton.sprite.textureRect.width + (Futile.screen.width * 0.02f);
			    _playButton.y = Main.instance.halfHeight;
			    _playButton.SignalRelease += (button) => HandlePlayButtonSignalRelease(button);
			    _menuDialog.AddChild(_playButton);
				break;
			}
			case MenuType.GameOver:
			{
				menuTitle = "Game Over!";
				
				// Levels
			    _levelsButton = new FButton("LevelsButton");
			    // The Game Over layout puts Levels at the band's lower-left, Restart just right of
			    // centre and the revive power-up just left of centre, with Leaderboard and Tweet
			    // on the right.
			    _levelsButton.x = (_levelsButton.sprite.textureRect.width / 2) + (Futile.screen.width * 0.016f);
			    _levelsButton.y = (_levelsButton.sprite.textureRect.height / 2) + Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2 + (Main.instance.height * kDialogHeight / 2) * 0.04f;
			    _levelsButton.SignalRelease += (button) => HandleLevelsButtonSignalRelease(button);
			    _menuDialog.AddChild(_levelsButton);

				// Restart
			    _restartButton = new FButton("RestartButton");
			    _restartButton.x = Futile.screen.halfWidth + (_restartButton.sprite.width / 2) + (Futile.screen.width * 0.02f) / 2;
			    _restartButton.y = Main.instance.halfHeight;
			    _restartButton.SignalRelease += (button) => HandleRestartButtonSignalRelease(button);
			    _menuDialog.AddChild(_restartButton);
				
				// Leaderboards
				_leaderboardButton = new FButton("LeaderboardButton");
			    _leaderboardButton.x = Futile.screen.width - (_leaderboardButton.sprite.textureRect.width / 2) - (Futile.screen.width * 0.016f);
			    _leaderboardButton.y = Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2 + (Main.instance.height * kDialogHeight / 2) * 0.04f + _leaderboardButton.sprite.textureRect.height / 2;
			    _leaderboardButton.SignalRelease += (button) => HandleLeaderboardButtonSignalRelease(button);
			    _menuDialog.AddChild(_leaderboardButton);
				
				// Tweet
				_tweetButton = new FButton("TweetButton");
			    _tweetButton.x = Futile.screen.width - (_tweetButton.sprite.textureRect.width / 2) - (Futile.screen.width * 0.016f);
			    _tweetButton.y = Main.instance.halfHeight + Main.instance.height * kDialogHeight / 2 - (Main.instance.height * kDialogHeight / 2) * 0.04f - (_tweetButton.sprite.textureRect.height / 2);
			    _tweetButton.SignalRelease += (button) => HandleTweetButtonSignalRelease(button);
			    _menuDialog.AddChild(_tweetButton);
				
				//Twirliepower
				_reviveButton = new FButton("PowerupTiny2");
				// Uses the restart button's width, so revive and restart mirror each other about
				// the centre.
				_reviveButton.x = Futile.screen.halfWidth - (_restartButton.sprite.width / 2) - (Futile.screen.width * 0.02f / 2);
			    _reviveButton.y = Main.instance.halfHeight;
			    _reviveButton.SignalRelease += (button) => HandleReviveButtonSignalRelease(button);
			    _menuDialog.AddChild(_reviveButton);
				
				// Score
				_scoreLabelValue = new FLabel(Main.instance.kFontName,"0");
				_scoreLabelValue.scale = 0.9f;
				_scoreLabelValue.alignment = FLabelAlignment.Right;
				// The score value is right-aligned just left of centre, and its caption is placed
				// further left by the value's scaled width. Best and its value are left-aligned
				// from the centre.
				_scoreLabelValue.x = Futile.screen.halfWidth - Futile.screen.width * 0.04f;
				_scoreLabelValue.y = Main.instance.halfHeight + Main.instance.height * kDialogHeight / 2 - (Main.instance.height * kDialogHeight / 2) * 0.04f - (_scoreLabelValue.textRect.height * _scoreLabelValue.scale) / 2;
				_menuDialog.AddChild(_scoreLabelValue);
				
				// Score label
				FLabel scoreLabel = new FLabel(Main.instance.kFontName,"Score");
				scoreLabel.scale = 0.9f;
				scoreLabel.alignment = FLabelAlignment.Right;
				scoreLabel.x = _scoreLabelValue.x - _scoreLabelValue.textRect.width * _scoreLabelValue.scale - (_scoreLabelValue.textRect.height * _scoreLabelValue.scale) / 4;
				scoreLabel.y = _scoreLabelValue.y;
				_menuDialog.AddChild(scoreLabel);
				
				// Best label
				FLabel bestLabel = new FLabel(Main.instance.kFontName,"Best");
				bestLabel.scale = 0.9f;
				bestLabel.alignment = FLabelAlignment.Left;
				bestLabel.x = Futile.screen.halfWidth;
				bestLabel.y = _scoreLabelValue.y;
				_menuDialog.AddChild(bestLabel);
				
				// Best value
				FLabel highScoreLabelValue = new FLabel(Main.instance.kFontName,PlayerPrefs.GetInt("HighScore").ToString());
				highScoreLabelValue.scale = 0.9f;
				highScoreLabelValue.alignment = FLabelAlignment.Left;
				highScoreLabelValue.x = bestLabel.x + bestLabel.textRect.width * bestLabel.scale + (_scoreLabelValue.textRect.height * _scoreLabelValue.scale) / 4;
				highScoreLabelValue.y = bestLabel.y;
				_menuDialog.AddChild(highScoreLabelValue);
				
				// Revive - Game over prior coin count
				_gameOverCoinCount = 0;

				// Invisible - game over passed obstical count 
				_gameOverObsticalCount = 0;
				
				// Achievement thresholds on this round's score: 10 points, 20 points, and at least
				// 5 points with no coins collected.
				if (_obsticalsPassed >= 10)
					Prime31.PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID_2", true);
				if (_obsticalsPassed >= 20)
					Prime31.PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID_3", true);
				if (_obsticalsPassed >= 5 && _coinsCollected == 0)
					Prime31.PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID_4", true);
				
				// With nothing to count, the ad is shown at once; otherwise
				// GameOverScoreIncCallback shows it when the count-up ends.
				if (_coinsCollected > 0 || _obsticalsPassed > 0) {
					Go.to(_bird, kScoreDisplayDelay , new TweenConfig().floatProp("rotation", 0f).onComplete(GameOverScoreIncCallback));
					
					// Start Tween for coin count
					if (_coinsCollected > 0) {
						// One coin sprite starts at the HUD coin's position, and CoinAwardCallback
						// reuses it for every flight.
						FSprite fromCoinSprite = new FSprite("Coin_02");
						fromCoinSprite.x = Futile.screen.width * 0.04f;
					    fromCoinSprite.y = Main.instance.height - _pauseButton.sprite.textureRect.height / 2;
						fromCoinSprite.scale = 0.5f;
					    fromCoinSprite.sortZ = 10f;
						_menuDialog.AddChild(fromCoinSprite);
						_coinOrgPos = new Vector2(fromCoinSprite.x, fromCoinSprite.y);
						
						// The saved total is raised by the whole haul up front, while the label
						// starts at the old total and catches up one coin per landing. For
						// example, 50 saved and 3 collected writes 53 at once; the label then
						// shows 51, 52 and 53 as the HUD count drops to 2, 1 and 0.
						int tempCoin = PlayerPrefs.GetInt("Coins");
						_gameOverCoinCount = tempCoin;
						tempCoin += _coinsCollected;
						PlayerPrefs.SetInt("Coins",tempCoin);
						
						Go.to(fromCoinSprite, kCoinAwardTime, new TweenConfig().floatProp("x", _gameOverCoinSprite.x).floatProp("y", _gameOverCoinSprite.y).onComplete(CoinAwardCallback));
					}
				}
				else
					Main.instance.ShowAd("Game dialog");
				
				// Submits the round's score to the leaderboard on every Game Over.
				Prime31.PlayGameServices.submitScore("YOUR_LEADERBOARD_ID", _obsticalsPassed, string.Empty);
				break;
			}
		}
		
		// The title sits above the centre by the store button's height.
		FLabel titleLabel = new FLabel(Main.instance.kFontName, menuTitle);
		titleLabel.x = Futile.screen.halfWidth;
		titleLabel.y = Main.instance.halfHeight + _storeButton.sprite.height;
		titleLabel.scale = 1.5f;
		_menuDialog.AddChild(titleLabel);
	}
	/// <summary>
	/// Spends a stored revive power-up to resume the round from the start position. It closes the
	/// dialog, which unpauses play, and grants kReviveInvisibleDuration seconds of invisibility
	/// plus the flicker. Without a stored power-up it shows the purchase prompt instead.
	/// </summary>
	private void HandleReviveButtonSignalRelease(FButton button)
	{
		if (PlayerPrefs.GetInt("RevivePowerups") > 0)
		{
			int powerupCount = PlayerPrefs.GetInt("RevivePowerups");
			powerupCount--;
			PlayerPrefs.SetInt("RevivePowerups", powerupCount);
			PlayerPrefs.Save();
			
			Prime31.PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID_5", true);
			
			_bird.x = Futile.screen.width / 3;
			_bird.y = Main.instance.halfHeight;
			_bird.setState(CharacterState.CharacterStateUp, false);
			
			RemoveDialog();
			
			_bird.isInvisible = true;
			Go.to(_bird, 1.5f, new TweenConfig().setId(Twirliebird.kPowerupTweenId).floatProp("alpha", 0.47f));
			Go.to(_bird, kReviveInvisibleDuration, new TweenConfig().setId(Twirliebird.kPowerupTweenId).floatProp("rotation", 0f).onComplete(EndPowerup));
		
			FlapBird();
		}
		else
			PromptPurchasePowerups();
	}
	/// <summary>
	/// Hides the explosion when its 0.3 s timer tween ends.
	/// </summary>
	private void FeatherExplosionAnimationFinishedCallback(AbstractTween tween)
	{
		_animatedFeatherExplosion.pause(false);
		_animatedFeatherExplosion.isVisible = false;
	}
	/// <summary>
	/// Runs each time an awarded coin lands. It moves one coin from the round count to the
	/// displayed total and updates both labels. The same sprite is then sent back to the start for
	/// another flight until the round count reaches zero, when the sprite is removed.
	/// </summary>
	private void CoinAwardCallback(AbstractTween tween)
	{
		_coinsCollected--;
		_gameOverCoinCount++;
		_gameOverCoinLabel.text = _gameOverCoinCount.ToString();
		
		_coinCountLabel.text = _coinsCollected.ToString();
		
		FSprite removeSprite = (tween as Tween).target as FSprite;
		if (_coinsCollected > 0) {
			removeSprite.x = _coinOrgPos.x;
			removeSprite.y = _coinOrgPos.y;
			Go.to(removeSprite, kCoinAwardTime, new TweenConfig().floatProp("x", _gameOverCoinSprite.x).floatProp("y", _gameOverCoinSprite.y).onComplete(CoinAwardCallback));
		}
		else
			removeSprite.container.RemoveChild(removeSprite);
	}
	/// <summary>
	/// Raises the displayed score by one per tick (the coin label is counted up by the landing
	/// coins), re-arming itself until both are caught up. A rotation-to-0 tween on the bird serves
	/// as the delay.
	/// </summary>
	private void GameOverScoreIncCallback(AbstractTween tween)
	{
		if (_obsticalsPassed > _gameOverObsticalCount)
		{
			_gameOverObsticalCount++;	
			_scoreLabelValue.text = _gameOverObsticalCount.ToString();
		}
		
		if (_coinsCollected > _gameOverCoinCount || _obsticalsPassed > _gameOverObsticalCount)
			Go.to(_bird, kScoreDisplayDelay , new TweenConfig().floatProp("rotation", 0f).onComplete(GameOverScoreIncCallback));
		else
			Main.instance.ShowAd("Game dialog");
	}
    /// <summary>
    /// Posts the round's score and the app name through Main's tweet support.
    /// </summary>
    private void HandleTweetButtonSignalRelease( FButton button ) 
    {
		string message = string.Format("I just scored {0} in {1}! http://studio.example #GameStudio",_obsticalsPassed,Main.kAppName);
		Main.instance.TweetMessage(message);
    }
    private void HandleLeaderboardButtonSignalRelease( FButton button ) 
    {
		Prime31.PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID");
    }
    /// <summary>
    /// Goes to the store page; OnEnter refreshes the dialog's coin total when this page is entered
    /// with the dialog still open.
    /// </summary>
    private void HandleStoreButtonClicked( FButton button ) 
    {
		Main.instance.GoToPage(PageType.StorePage, null, null);
    }
	/// <summary>
	/// Removes the menu and clears its button references, then always unpauses, even when no menu
	/// was open.
	/// </summary>
	private void RemoveDialog()
	{
		if (_menuDialog != null)
		{
			this.RemoveChild(_menuDialog);
			_menuDialog = null;
			_soundOnButton = null;
			_soundOffButton = null;
			_storeButton = null;
			_levelsButton = null;
			_restartButton = null;
			_playButton = null;
			_leaderboardButton = null;
			_tweetButton = null;
		}
		UnpauseGame();
	}
    private void HandlePlayButtonSignalRelease( FButton button ) 
    {
		RemoveDialog();
    }
    private void HandleLevelsButtonSignalRelease( FButton button ) 
    {
		Main.instance.GoToPage(PageType.MainPage, null, null);
    }
    private void HandleRestartButtonSignalRelease( FButton button ) 
    {
		// Restarting loads a fresh GamePage rather than resetting this one.
		Main.instance.GoToPage(PageType.GamePage, null, null);
    }
    /// <summary>
    /// Pressed while sound is on: turns sound and music off and saves the choice.
    /// </summary>
    private void HandleSoundOnButtonSignalRelease( FButton button ) 
    {
		_soundOnButton.isVisible = false;
		_soundOffButton.isVisible = true;
		FSoundManager.StopMusic();
		_isSoundOn = false;
		PlayerPrefs.SetInt("SoundEnabled",0);
		PlayerPrefs.Save();
    }
    /// <summary>
    /// Pressed while sound is off: turns sound back on, restarts the theme at half volume and saves
    /// the choice.
    /// </summary>
    private void HandleSoundOffButtonSignalRelease( FButton button ) 
    {
		_soundOnButton.isVisible = true;
		_soundOffButton.isVisible = false;
		FSoundManager.PlayMusic("ThemeMusic",0.5f);
		_isSoundOn = true;
		PlayerPrefs.SetInt("SoundEnabled",1);
		PlayerPrefs.Save();
    }
	protected void HandleResize(bool wasOrientationChange)
	{
	}
	/// <summary>
	/// Opens the Game Over menu once the death fall tween ends.
	/// </summary>
	private void DeathFinishedCallback(AbstractTween tween)
	{
		DisplayMenuDialog(MenuType.GameOver);
	}
	/// <summary>
	/// Explicit Euler step: velocity first gains kGravity·dt, then position moves by the new
	/// velocity·dt. At 60 frames per second that is −25 px/s of velocity per frame. There is no
	/// floor clamp here; the floor check in HandleUpdate handles ground contact.
	/// </summary>
	private void UpdatePlayer()
	{
		// Bird Movement
		Vector2 gravity = new Vector2(0, kGravity);
		Vector2 gravityStep = new Vector2(gravity.x * _dt, gravity.y * _dt);
		_playerVelocity = new Vector2(_playerVelocity.x + gravityStep.x, _playerVelocity.y + gravityStep.y);
		
		Vector2 stepVelocity = new Vector2(_playerVelocity.x * _dt, _playerVelocity.y * _dt);
		Vector2 newPosition = new Vector2(_bird.x + stepVelocity.x, _bird.y + stepVelocity.y);
		
		// A downward step switches the bird to the Down state. The ceiling clamp is in the else
		// branch, so it is checked only on frames where that state change is not made.
		if (newPosition.y < _bird.y && _bird.state != CharacterState.CharacterStateDown)
			_bird.setState(CharacterState.CharacterStateDown, false);
		else
        if (newPosition.y + _bird.GetSize().height / 2 > Main.instance.height)
            newPosition.y = Main.instance.height - (_bird.GetSize().height / 2);
		
        _bird.x = newPosition.x;
        _bird.y = newPosition.y;
	}
	/// <summary>
	/// Per-frame loop, in this order: bird physics, floor check, cloud and mountain scrolling,
	/// column scrolling with gun aiming and obstacle rectangle updates, then collision, scoring,
	/// coin pickup and column recycling. It returns on the first death, so the rest of that frame
	/// is not processed.
	/// </summary>
	protected void HandleUpdate() 
    {
		// Set even while the game is stopped, so the first frame after unpausing uses a fresh
		// delta.
		_dt = Time.smoothDeltaTime;
		
		#region Check Bird Status
		if (!_gameRunning)
			return;
		
		// Before the first tap, only the idle tween moves the bird.
		if (_gameStarted) {
			UpdatePlayer();
		}
		
		Rect[] birdColBodies = _bird.GetBoundRects();
		if (kShowCollissionBodies) {
			// Update Collisions on Bird
			Vector2[] pts = new Vector2[] {
				new Vector2(birdColBodies[0].x, birdColBodies[0].y),
				new Vector2(birdColBodies[0].x, birdColBodies[0].y + birdColBodies[0].height),
				new Vector2(birdColBodies[0].x + birdColBodies[0].width, birdColBodies[0].y + birdColBodies[0].height),
				new Vector2(birdColBodies[0].x + birdColBodies[0].width, birdColBodies[0].y)
			};
			_birdCollisionBox.UpdateWithData(new WTPolygonData(pts));
		}
		
		// Check if we have hit ground
		foreach (Rect birdRect in birdColBodies) {
			if (_floor.CheckIntersect(birdRect)) {
				if (_bird.isInvisible)
				{
					FlapBird();
					break;
				} else {
					KillBird();
					return;
				}
			}
		}
		#endregion
		
		#region Update Cloud Sprites
		//Scroll the cloud sprites by decreasing the x position of each sprite.
		for (int i = 0; i < _cloudSprites.Count; ++i) {
			float columnWidth = _columns[0].GetWidth();
			FSprite spriteToScroll = _cloudSprites[i];
			spriteToScroll.x = spriteToScroll.x - ((columnWidth * kCloudSpeed) * _dt);
		}
		//Re-position the sprites that left the screen.
		for (int i = 0; i < _cloudSprites.Count; ++i) {
			FSprite spriteToScroll = _cloudSprites[i];
			if (spriteToScroll.x + (spriteToScroll.width / 2) < 0.0f) {
				spriteToScroll.x = _cloudSprites[_lastCloudSpriteIndex].x + (_cloudSprites[_lastCloudSpriteIndex].width / 2) + (spriteToScroll.width / 2);
				_lastCloudSpriteIndex = i;
			}
		}
		#endregion
		
		#region Update Horizon Sprites
		//Scroll the horizon sprites by decreasing the x position of each sprite.
		for (int i = 0; i < _horizonSprites.Count; ++i) {
			float columnWidth = _columns[0].GetWidth();
			FSprite spriteToScroll = _horizonSprites[i];
			spriteToScroll.x = spriteToScroll.x - ((columnWidth * kHorizonSpeed) * _dt);
		}
		//Re-position the sprites that left the screen.
		for (int i = 0; i < _horizonSprites.Count; ++i) {
			FSprite spriteToScroll = _horizonSprites[i];
			if (spriteToScroll.x + (spriteToScroll.width / 2) < 0.0f) {
				spriteToScroll.x = _horizonSprites[_lastHorizonSpriteIndex].x + (_horizonSprites[_lastHorizonSpriteIndex].width / 2) + (spriteToScroll.width / 2);
				_lastHorizonSpriteIndex = i;
			}
		}
		#endregion
		
		#region Update Column Group
		// Columns move kGroundSpeed widths per second. colGroup is the number of column widths
		// that fit up the screen, plus one, and sets how far down the bottom obstacle rectangle
		// extends; for a 640-pixel height and 128-pixel width it is 6.
		for (int i = 0; i < _columns.Length; i++)
		{
			_columns[i].Update();
			float columnWidth = _columns[i].GetWidth();
			int colGroup = (int)(Main.instance.height / columnWidth) + 1;
			
			_columns[i].x = _columns[i].x - ((columnWidth * kGroundSpeed) * _dt);
			
			#region Update piece visiblity
			// Toggle gun
			if (_columns[i].Obstical.isVisible)
			{
				FSprite gun = _columns[i].Gun;
				
				// Rotate the gun when we get closer to the bird
				if (_bird.x < _columns[i].x && !_columns[i].ShotFired) {
					float o1 = _columns[i].Obstical.BottomRect.y + _columns[i].Obstical.BottomRect.height + _columns[i].GetPieceHeight() / 2;
					float o2 = _bird.y;
					
					Vector2 p1 = new Vector2(0, o1);
				    Vector2 p2 = new Vector2(_columns[i].x + gun.x, o1);
				    Vector2 p3 = new Vector2(_bird.x, o2);
					
					Vector2 t1 = new Vector2(p2.x - p1.x, p2.y - p1.y);
					Vector2 t2 = new Vector2(p3.x - p1.x, p3.y - p1.y);
	   				double c2 = Math.Sqrt((t1.x * t1.x) + (t1.y * t1.y));
					double c3 = Math.Sqrt((t2.x * t2.x) + (t2.y * t2.y));
					
					t1.x = t1.x * (float)(1/c2);
	   				t1.y = t1.y * (float)(1/c2);
					
					t2.x = t2.x * (float)(1/c3);
					t2.y = t2.y * (float)(1/c3);
					
				    // For example, with gun height 100, the gun at x = 500 and the bird at (300,
				    // 300), the vectors are (500, 0) and (300, 200), giving acos(0.832) ≈ 34
				    // degrees.
				    double angle = Math.Acos((t1.x * t2.x) + (t1.y * t2.y));
				    double angleFinal = angle * 180/Math.PI;
					gun.rotation = (float)angleFinal;
				}
				
				// Show bullet once we get close to the bird
				FSprite bullet = _columns[i].Bullet;
				// Fires once per column, when the bird is within 60% of a screen width
				// horizontally. The bullet is placed at the gun muzzle and its velocity is set to
				// the full offset to the bird's current position. It therefore flies in a straight
				// line toward where the bird was when the shot fired.
				if (!_columns[i].ShotFired && Math.Abs(_bird.x - _columns[i].x) <= Futile.screen.width * 0.6f) {
					bullet.x = _columns[i].x + gun.x - gun.width + bullet.width;
					bullet.y = _columns[i].Obstical.BottomRect.y + _columns[i].Obstical.BottomRect.height + _columns[i].GetPieceHeight() / 2 + gun.height / 2 - bullet.height;
					bullet.isVisible = true;
					_columns[i].ShotFired = true;
					Vector2 bulletVelocity = _columns[i].BulletVelocity;
					bulletVelocity.x = _bird.x - bullet.x;
					bulletVelocity.y = _bird.y - bullet.y;
					_columns[i].BulletVelocity = bulletVelocity;
		
					if (_isSoundOn)
						FSoundManager.PlaySound("Gun");
				} else if (_columns[i].ShotFired && bullet.isVisible && !_columns[i].ShotDone) {
					bullet.x = bullet.x + _columns[i].BulletVelocity.x * kBulletSpeed * _dt;
					bullet.y = bullet.y + _columns[i].BulletVelocity.y * kBulletSpeed * _dt;
				}
			
				// Update Obsticals location
				float pieceHeight = _columns[i].GetPieceHeight();
				float gap = pieceHeight * kGapFactor;
				
				// Top obstical
				Rect rect = _columns[i].Obstical.TopRect;
				rect.y = _columns[i].Obstical.y + gap - pieceHeight / 2;
				_columns[i].Obstical.TopRect = rect;
				if (kShowCollissionBodies) {
					Vector2[] pts = new Vector2[] {
						new Vector2(rect.x, rect.y),
						new Vector2(rect.x, rect.y + rect.height),
						new Vector2(rect.x + rect.width, rect.y + rect.height),
						new Vector2(rect.x + rect.width, rect.y)
					};
					_columns[i].Obstical.TopCollision.UpdateWithData(new WTPolygonData(pts));
				}
				
				// Bottom obstical
				gap = pieceHeight * kGapFactor * -1;
				rect = _columns[i].Obstical.BottomRect;
				rect.y = _columns[i].Obstical.y + gap - (pieceHeight * colGroup);
				_columns[i].Obstical.BottomRect = rect;
				if (kShowCollissionBodies)
				{
					Vector2[] pts = new Vector2[] {
						new Vector2(rect.x, rect.y),
						new Vector2(rect.x, rect.y + rect.height),
						new Vector2(rect.x + rect.width, rect.y + rect.height),
						new Vector2(rect.x + rect.width, rect.y)
					};
					_columns[i].Obstical.BottomCollision.UpdateWithData(new WTPolygonData(pts));
				}
			}
			#endregion
		}
		#endregion
		
		#region Check Collisions
		// Rectangles are kept in column-local space, so only their origins are converted to stage
		// space before testing; width and height are unchanged.
		for (int i = 0; i < _columns.Length; i++) {
			// Offset the colliders positions with the stage
			
			float pieceHeight = _columns[i].GetPieceHeight();

			if (_columns[i].Obstical.isVisible)
			{
				Rect rectTop = _columns[i].Obstical.TopRect;
				Vector2 newPos = _columns[i].LocalToStage(new Vector2(rectTop.x, rectTop.y));
				rectTop.x = newPos.x;
				rectTop.y = newPos.y;
				
				Rect rectBottom = _columns[i].Obstical.BottomRect;
				newPos = _columns[i].LocalToStage(new Vector2(rectBottom.x, rectBottom.y));
				rectBottom.x = newPos.x;
				rectBottom.y = newPos.y;
				
				// Collidable is cleared once the bird is fully past the top rectangle, after which
				// this column's obstacle, scoring and bullet checks inside this block are skipped.
				if (_columns[i].Obstical.Collidable)
				{
					foreach (Rect birdRect in birdColBodies)
					{
						// Invisibility skips only the death test; scoring and the remaining checks
						// still run.
						if (!_bird.isInvisible)
						{
							// Check obstical and bird collision
							if ((rectTop.CheckIntersect(birdRect)) || (rectBottom.CheckIntersect(birdRect)))
							{
								KillBird();
								return;
							}
						}
						
						// Update the counter if not yet calculated and if we gone pass it
						if (!_columns[i].Obstical.Passed && _bird.x > _columns[i].x)
						{
							_columns[i].Obstical.Passed = true;
							_obsticalsPassed++;
							_obsticalCountLabel.text = _obsticalsPassed.ToString();
						}
						
						// Remove collisions once offscreen
						if (_columns[i].Obstical.Collidable && birdRect.x > rectTop.x + rectTop.width) {
							_columns[i].Obstical.Collidable = false;
						}
						
						#region Check Bullet Collision
						FSprite bullet= _columns[i].Bullet;
						if (_columns[i].ShotFired && bullet.isVisible) {
							// A bullet is retired once it passes the left edge, rises above the
							// screen, or drops to one piece height from the bottom. This return
							// also ends the frame's remaining checks.
							if (bullet.x <= bullet.width * -1 || bullet.y > Futile.screen.height + bullet.height || bullet.y <= pieceHeight) {
								bullet.isVisible = false;
								_columns[i].ShotDone = true;
								return;
							} else {
								Rect bulletRect = new Rect(bullet.x, bullet.y, bullet.width, bullet.height);
								if (!_bird.isInvisible && bulletRect.CheckIntersect(birdRect)) {
									bullet.isVisible = false;
									_columns[i].ShotDone = true;
									KillBird();
									return;
								}
							}
						}
						#endregion
					}
				}
			}
			
			// Always compute coins
			Coin[] coins = _columns[i].Coins;
			for (int j = 0; j < coins.Length; j++)
			{
				if (coins[j].isVisible)
				{
					Rect rectCoin = coins[j].GetBoundRect();
					Vector2 newPos = _columns[i].LocalToStage(new Vector2(rectCoin.x, rectCoin.y));
					rectCoin.x = newPos.x;
					rectCoin.y = newPos.y;
					
					foreach (Rect birdRect in birdColBodies)
					{
						if (rectCoin.CheckIntersect(birdRect))
						{
							coins[j].isVisible = false;
							
							// Play sound
							if (_isSoundOn)
								FSoundManager.PlaySound("Coin");
							
							if (PlayerPrefs.GetInt("CoinDoubler") == 1)
								_coinsCollected += coins[j].Worth * 2;
							else
								_coinsCollected += coins[j].Worth;
							
							_coinCountLabel.text = _coinsCollected.ToString();
							break;
						}
					}
				}
			}
			
			#region Update Column Positions
			// Check for movement past screen width and move to the right
			float columnWidth = _columns[i].GetWidth();
			// A column is recycled once its right edge is more than one column width left of the
			// screen. It is placed one width right of the rightmost column, so the row stays
			// gapless.
			if (_columns[i].x + (columnWidth / 2) < columnWidth * -1)
			{
				_columns[i].x = _columns[_lastColumnIndex].x + columnWidth;
				_lastColumnIndex = i;
				
				// We have reached the gap, so add an obstical
				bool showObstical = false;
				// Once the game has started, the first recycled column gets an obstacle, then
				// every fifth one. The counter post-increments through 0, 1, 2 and 3 without a
				// match, matches at 4, and is reset to 0. Columns recycled before the first tap
				// never get obstacles.
				if (_gameStarted) {
					if (_obsticalGapCount == -1 || _obsticalGapCount++ == kObsticalGap)
					{
						showObstical = true;
						_obsticalGapCount = 0;
					}
				}
				
				_columns[i].Reset(showObstical);
				
				// Check if near the edge of the screen mark the ground to fade
				if (_gameStarted)
				{
					// If this column follows the previous obstacle column in array order, wrapping
					// from the last index to 0, its ground gets a right gap.
					if ((i == 0 && _lastObsticalIndex == _columns.Length - 1) || (i - 1 == _lastObsticalIndex)) 
					{
						_columns[i].SetGroundRightGap();
					}
						

					// An obstacle column also gives the ground of its neighbours on both sides a
					// gap, wrapping at the ends of the array.
					if (_columns[i].Obstical.isVisible) {
						_columns[i == 0 ? _columns.Length - 1 : i - 1].SetGroundLeftGap(); // If i is 0 then take last column
						_columns[i == _columns.Length - 1 ? 0 : i + 1].SetGroundRightGap(); // If I is last column then take 0
						
						// We are past 5, so start moving the obsticals
						if (_obsticalsPassed > 5 && UnityEngine.Random.Range(0, 2) == 1)
						{
							float endPosTop = _columns[i].Obstical.y + _columns[i].GetPieceHeight() * 1;
							float endPosDown = _columns[i].Obstical.y - _columns[i].GetPieceHeight() * 1;
							
							_columns[i].Obstical.Tween = new TweenChain();
							_columns[i].Obstical.Tween.setIterations(-1, LoopType.PingPong);
							_columns[i].Obstical.Tween.append(new Tween(_columns[i].Obstical, kObsticalSpeed, new TweenConfig().floatProp("y", endPosTop),null));
							_columns[i].Obstical.Tween.append(new Tween(_columns[i].Obstical, kObsticalSpeed, new TweenConfig().floatProp("y", endPosDown),null));
							_columns[i].Obstical.Tween.play();
							
						} else {
							Column.CoinType coinType = Column.CoinType.None;
							
							// Display coins
							float yPos = _columns[i].Obstical.y;
							// Coins appear only on an obstacle with no tween attached, at the
							// obstacle's centre height.
							if (_columns[i].Obstical.Tween == null)
							{
								// Because of the post-increment, four obstacles in a row get
								// single coins and the fifth gets a random Single, Double or Large
								// set, after which the count restarts.
								if (_coinRandomCount++ > 3) // Randomize the coin type every few obsticals
								{
									int rand = UnityEngine.Random.Range(0,3);
									switch (rand) {
										case 0: {
											coinType = Column.CoinType.Single;
											break;
										}
										case 1: {
											coinType = Column.CoinType.Double;
											break;
										}
										case 2: {
											coinType = Column.CoinType.Large;
											break;
										}
									}
									_coinRandomCount = 0;
								}
								else
								{
									coinType = Column.CoinType.Single;
								}
								_columns[i].ShowCoins(coinType,yPos);
							}
						}

						// Recorded only for obstacle columns, so the right-gap test above looks
						// back to the newest obstacle.
						_lastObsticalIndex = i;
					}
				}
			}
			#endregion
		}
		#endregion
	}
	
	/// <summary>
	/// Stops the game without pausing the bird, so its death state can animate, records a new high
	/// score and hides all bullets. It plays the explosion at the bird and tweens the bird down to
	/// one body height below the screen, while ShakeUtil shakes the current page for the same time.
	/// A 50-pixel bird at y = 300 falls 350 pixels (7 heights) in 1.05 s. DeathFinishedCallback
	/// then opens the Game Over menu.
	/// </summary>
	private void KillBird()
	{
		PauseGame(false);
		if (_isSoundOn)
		{
			FSoundManager.PlaySound("Crash");
			FSoundManager.PlaySound("Quack");
		}
		
		// Save High score
		int highScore = PlayerPrefs.GetInt("HighScore");
		if (_obsticalsPassed > highScore)
			PlayerPrefs.SetInt("HighScore",_obsticalsPassed);
		
		// Hide any bullets
		for (int i = 0;i < _columns.Length; i++)
		{
			_columns[i].Bullet.isVisible = false;
		}
		_bird.setState(CharacterState.CharacterStateDeath, false);
		_animatedFeatherExplosion.isVisible = true;
		_animatedFeatherExplosion.x = _bird.x;
		_animatedFeatherExplosion.y = _bird.y;
		_animatedFeatherExplosion.play("ion", true, false);
		
		// Fall to the floor
		float deathFloor = -1 * _bird.GetSize().height;
		
		// Tween bird from point a to floor
		float animateTime = (kDeathFallSpeed / _bird.GetSize().height) * Math.Abs(_bird.y - deathFloor);
		
		// The rotation to 0 is only a timer: after 0.3 s the explosion is hidden.
		Go.to(_animatedFeatherExplosion, 0.3f, new TweenConfig().floatProp("rotation", 0).onComplete(FeatherExplosionAnimationFinishedCallback));
		Go.to(_bird, animateTime, new TweenConfig().floatProp("y", deathFloor).onComplete(DeathFinishedCallback));
		ShakeUtil.Go(Main.instance.CurrentPage, animateTime, Main.instance.halfHeight / 100);
	}
	/// <summary>
	/// Called from the first tap or from the boost button; it requires _birdChain to still exist,
	/// since it destroys and clears it here. It also drops the boost button, enables physics and
	/// obstacle spawning, and fades out the start labels.
	/// </summary>
	private void StartGame()
	{
		_birdChain.destroy();
		_birdChain = null;
		if (_boostInvisible != null)
		{
			RemoveChild(_boostInvisible);
			_boostInvisible = null;
		}
		_gameStarted = true;
		
		Go.to(_getReadyLabel, kStartLabelFadeDuration, new TweenConfig().floatProp("alpha", 0f).onComplete(StartLabelFadedFinishedCallback));
		Go.to(_getReadyTapToStartLabel, kStartLabelFadeDuration, new TweenConfig().floatProp("alpha", 0f));
	}
	/// <summary>
	/// Stops HandleUpdate and touch play, optionally pauses the bird, and pauses every moving
	/// obstacle tween. KillBird passes false so the bird keeps animating.
	/// </summary>
	private void PauseGame(bool pauseBird = true)
	{
		_gameRunning = false;
		
		if (pauseBird)
			_bird.Pause();
		
		for (int i = 0;i < _columns.Length; i++)
		{
			if (_columns[i].Obstical.Tween != null)
				_columns[i].Obstical.Tween.pause();
		}
	}
	/// <summary>
	/// Reverses PauseGame: it always unpauses the bird and restarts obstacle tweens.
	/// </summary>
	private void UnpauseGame()
	{
		for (int i = 0;i < _columns.Length; i++)
		{
			if (_columns[i].Obstical.Tween != null)
				_columns[i].Obstical.Tween.play();
		}
		_bird.Unpause();
		_gameRunning = true;
	}
	/// <summary>
	/// Refreshes the dialog's coin total from PlayerPrefs whenever the page is entered with a menu
	/// open.
	/// </summary>
	public override void OnEnter ()
	{
		if (_menuDialog != null)
			_gameOverCoinLabel.text = string.Format("{0}",PlayerPrefs.GetInt("Coins"));
	}
	
	
	#endregion
	/// <summary>
	/// Enables or disables every stored dialog button reference; buttons that belong only to the
	/// other layout may be null.
	/// </summary>
	public override void Enabled(bool enabled)
	{
		if (_menuDialog != null)
		{
			EnableButton(_soundOnButton,enabled);
			EnableButton(_soundOffButton,enabled);
			EnableButton(_storeButton,enabled);
			EnableButton(_levelsButton,enabled);
			EnableButton(_restartButton,enabled);
			EnableButton(_playButton,enabled);
			EnableButton(_soundOnButton,enabled);
			EnableButton(_leaderboardButton,enabled);
			EnableButton(_tweetButton,enabled);
			EnableButton(_reviveButton,enabled);
		}
	}
	/// <summary>
	/// Opens the pause menu with skipAd set, but only when play is live and no menu is open.
	/// </summary>
	public override void Pause ()
	{
		if (_menuDialog == null && _gameRunning)
			DisplayMenuDialog(MenuType.Pause,true);
	}
	/// <summary>
	/// Shows a yes/no prompt over a pause menu, opening one first if none is open, in _dialog at
	/// the same sortZ as the menu. A blocker button scaled up 1000 times catches touches behind it.
	/// Yes clears the prompt and goes to the store; No only clears it.
	/// </summary>
	private void PromptPurchasePowerups()
	{
		if (_menuDialog == null)
			DisplayMenuDialog(MenuType.Pause);
		
		_dialog = new FContainer();
		_dialog.sortZ = 20;
		this.AddChild(_dialog);
		
		// Want to buy more boosts?
		FButton blocker = new FButton("PageIconUnselected");
		blocker.scale = 1000;
		_dialog.AddChild(blocker);
		
	    Vector2[] bgPoints = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Main.instance.height),
			new Vector2(Futile.screen.width, Main.instance.height),
			new Vector2(Futile.screen.width, 0),
		};
		
		WTPolygonSprite bgSprite = new WTPolygonSprite(new WTPolygonData(bgPoints));
		bgSprite.color = Color.black;
		bgSprite.alpha = 0.0f;
		_dialog.AddChild(bgSprite);
		
		// Dialog space
		Vector2[] points = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, 0),
		};
		WTPolygonSprite topSprite = new WTPolygonSprite(new WTPolygonData(points));
		topSprite.x = 0;
		topSprite.y = Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2;
		topSprite.color = Color.black;
		_dialog.AddChild(topSprite);
		
		FLabel messageLabel1 = new FLabel(Main.instance.kFontName, "All out!");
		messageLabel1.x = Futile.screen.halfWidth;
		messageLabel1.y = (Main.instance.halfHeight + Main.instance.height * kDialogHeight / 2) - messageLabel1.textRect.height;
		messageLabel1.scale = 0.75f;
		_dialog.AddChild(messageLabel1);
		
		FLabel messageLabel2 = new FLabel(Main.instance.kFontName, "Would you like to get more boosts?");
		messageLabel2.x = Futile.screen.halfWidth;
		messageLabel2.y = Main.instance.halfHeight;
		messageLabel2.scale = 0.6f;
		_dialog.AddChild(messageLabel2);
		
		// Yes button
		FButton yesButton = new FButton("BlankRectangleButton");
		yesButton.x = (Futile.screen.halfWidth - (yesButton.sprite.width));
		yesButton.y = Main.instance.halfHeight - (Main.instance.height * kDialogHeight / 2) + (yesButton.sprite.height * 2);
		_dialog.AddChild(yesButton);
	    yesButton.SignalRelease += (button) => HandleBuyMorePowerupsClick(button);
		
		// Yes Label
		FLabel yesLabel = new FLabel(Main.instance.kFontName, "Yes");
		yesLabel.scale = 0.8f;
		yesButton.AddChild(yesLabel);
	    
		// No button
		FButton noButton = new FButton("BlankRectangleButton");
		noButton.x = (Futile.screen.halfWidth + (noButton.sprite.width));
		noButton.y = (Main.instance.halfHeight - (Main.instance.height * kDialogHeight / 2) + (noButton.sprite.height * 2));
		_dialog.AddChild(noButton);
	    noButton.SignalRelease += (button) => HandleCancelBuyMoreClick(button);
		
		// No Label
		FLabel noLabel = new FLabel(Main.instance.kFontName, "No");
		noLabel.scale = 0.8f;
		noButton.AddChild(noLabel);
	}
	private void HandleBuyMorePowerupsClick(FButton button)
	{
		RemoveChild(_dialog);
 	 	_dialog = null;
		HandleStoreButtonClicked(button);
	}
	private void HandleCancelBuyMoreClick(FButton button)
	{
		RemoveChild(_dialog);
 	 	_dialog = null;
	}
	/// <summary>
	/// Shows a confirmation that slides down from above the screen in 0.5 s, stays for 1.5 s, then
	/// slides out below in 0.5 s and is removed. Each step is chained through a tween completion
	/// callback, and a rotation-to-0 tween serves only as the hold timer.
	/// </summary>
	public void SuccessfulTweet()
	{
		_dialog = new FContainer();
		_dialog.sortZ = 20;
		this.AddChild(_dialog);
		
		// Block touches behind the dialog
		FButton blocker = new FButton("PageIconUnselected");
		blocker.scale = 1000;
		_dialog.AddChild(blocker);
		
	    Vector2[] bgPoints = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Main.instance.height),
			new Vector2(Futile.screen.width, Main.instance.height),
			new Vector2(Futile.screen.width, 0),
		};
		
		WTPolygonSprite bgSprite = new WTPolygonSprite(new WTPolygonData(bgPoints));
		bgSprite.color = Color.black;
		bgSprite.alpha = 0.0f;
		_dialog.AddChild(bgSprite);
		
		// Dialog space
		Vector2[] points = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, Main.instance.height * kDialogHeight),
			new Vector2(Futile.screen.width, 0),
		};
		WTPolygonSprite topSprite = new WTPolygonSprite(new WTPolygonData(points));
		topSprite.x = 0;
		topSprite.y = Main.instance.halfHeight - Main.instance.height * kDialogHeight / 2;
		topSprite.color = Color.black;
		_dialog.AddChild(topSprite);
		
		FLabel messageLabel1 = new FLabel(Main.instance.kFontName, "Your score has been tweeted!");
		messageLabel1.x = Futile.screen.halfWidth;
		messageLabel1.y = Main.instance.halfHeight;
		messageLabel1.scale = 0.8f;	
		_dialog.AddChild(messageLabel1);
		
		_dialog.y = Main.instance.height;
		Go.to(_dialog, 0.5f, new TweenConfig().floatProp("y", 0).onComplete(ShowTweetDialogCallback));
	}
	private void ShowTweetDialogCallback(AbstractTween tween)
	{
		Go.to(_dialog, 1.5f, new TweenConfig().floatProp("rotation", 0).onComplete(DelayTweetDialogCallback));
	}
	private void DelayTweetDialogCallback(AbstractTween tween)
	{
		Go.to(_dialog, 0.5f, new TweenConfig().floatProp("y", Main.instance.height * -1).onComplete(HideTweetDialogCallback));
	}
	/// <summary>
	/// Removes the overlay and clears _dialog so a later prompt can reuse the field.
	/// </summary>
	private void HideTweetDialogCallback(AbstractTween tween)
	{
		RemoveChild(_dialog);
		_dialog = null;
	}
}
