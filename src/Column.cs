using UnityEngine;

/// <summary>
/// One ground-piece-wide slice of the level, recycled by GamePage: a ground piece, and an obstical
/// (a top and a bottom stack of pieces around a gap) with a gun on the bottom stack, its bullet and
/// the coins in the gap.
/// </summary>
public class Column : FContainer
{
	public enum CoinType
	{
		None,
		Single,
		Double,
		Large
	}
	
	private static string kGroundElement = "Ground_01";
	private static string kGroundLeftGapElement = "Ground_02";
	private static string kGroundRightGapElement = "Ground_03";
	private static string kObsticalElement = "Obstical_01";
	private static float kCoinScale = 0.5f;
	private static int kLargeCoinWorth = 5;
	
	private FSprite _ground;
	private float _gap;
	
	public Column(bool showCollisionBodies, float gapFactor)
	{
		_ground = new FSprite(kGroundElement);
		AddChild(_ground);
		
		float pieceHeight = GetPieceHeight();
		// Each stack starts one gap from the obstical's y, the gap's centre.
		_gap = pieceHeight * gapFactor;
		// As many pieces a stack as GamePage counts to fill the screen height.
		int pieces = (int)(Main.instance.height / GetWidth()) + 1;
		
		Obstical = new Obstical();
		AddChild(Obstical);
		for (int i = 0; i < pieces; i++)
		{
			FSprite topPiece = new FSprite(kObsticalElement);
			topPiece.y = _gap + pieceHeight * i;
			Obstical.AddChild(topPiece);
			
			FSprite bottomPiece = new FSprite(kObsticalElement);
			bottomPiece.y = -_gap - pieceHeight * i;
			Obstical.AddChild(bottomPiece);
		}
		// GamePage sets their y each frame.
		Obstical.TopRect = new Rect(-GetWidth() / 2, 0, GetWidth(), pieceHeight * pieces);
		Obstical.BottomRect = new Rect(-GetWidth() / 2, 0, GetWidth(), pieceHeight * pieces + pieceHeight / 2);
		
		if (showCollisionBodies)
		{
			Obstical.TopCollision = new WTPolygonSprite(new WTPolygonData(new Vector2[0]));
			Obstical.TopCollision.color = Color.green;
			AddChild(Obstical.TopCollision);
			Obstical.BottomCollision = new WTPolygonSprite(new WTPolygonData(new Vector2[0]));
			Obstical.BottomCollision.color = Color.green;
			AddChild(Obstical.BottomCollision);
		}
		
		Gun = new FSprite("Gun");
		AddChild(Gun);
		
		Bullet = new FSprite("Bullet");
		
		Coins = new Coin[] { new Coin(), new Coin() };
		foreach (Coin coin in Coins)
			AddChild(coin);
	}
	
	#region Properties
	public Obstical Obstical { get; private set; }
	public FSprite Gun { get; private set; }
	public FSprite Bullet { get; private set; }
	public bool ShotFired { get; set; }
	public bool ShotDone { get; set; }
	public Vector2 BulletVelocity { get; set; }
	public Coin[] Coins { get; private set; }
	#endregion
	
	public float GetWidth()
	{
		return _ground.width;
	}
	
	public float GetPieceHeight()
	{
		return _ground.height;
	}
	
	public void SetGroundLeftGap()
	{
		_ground.SetElementByName(kGroundLeftGapElement);
	}
	
	public void SetGroundRightGap()
	{
		_ground.SetElementByName(kGroundRightGapElement);
	}
	
	/// <summary>
	/// Shows coins at y in the gap: one coin, two coins one above the other, or one large coin worth
	/// kLargeCoinWorth.
	/// </summary>
	public void ShowCoins(CoinType coinType, float y)
	{
		switch (coinType)
		{
			case CoinType.Single:
				ShowCoin(Coins[0], y, kCoinScale, 1);
				break;
			case CoinType.Double:
				ShowCoin(Coins[0], y + GetPieceHeight() * kCoinScale / 2, kCoinScale, 1);
				ShowCoin(Coins[1], y - GetPieceHeight() * kCoinScale / 2, kCoinScale, 1);
				break;
			case CoinType.Large:
				ShowCoin(Coins[0], y, 1.0f, kLargeCoinWorth);
				break;
		}
	}
	
	private void ShowCoin(Coin coin, float y, float scale, int worth)
	{
		coin.y = y;
		coin.scale = scale;
		coin.Worth = worth;
		coin.isVisible = true;
	}
	
	/// <summary>
	/// Makes the column fresh: coins and bullet hidden, no shot, the obstical's tween dropped, and the
	/// obstical either hidden over the ground or shown at a random gap that fits between the top of
	/// the ground and the top of the screen.
	/// </summary>
	public void Reset(bool showObstical)
	{
		foreach (Coin coin in Coins)
			coin.isVisible = false;
		Bullet.isVisible = false;
		ShotFired = false;
		ShotDone = false;
		
		if (Obstical.Tween != null)
		{
			Obstical.Tween.destroy();
			Obstical.Tween = null;
		}
		Obstical.Passed = false;
		Obstical.Collidable = true;
		Obstical.isVisible = showObstical;
		Gun.isVisible = showObstical;
		Gun.rotation = 0;
		_ground.isVisible = !showObstical;
		_ground.SetElementByName(kGroundElement);
		
		if (showObstical)
			Obstical.y = UnityEngine.Random.Range(_gap, Main.instance.height - y - _gap + GetPieceHeight() / 2);
		
		Update();
	}
	
	// Keeps the gun on top of the bottom stack, also while a tween moves the obstical.
	public void Update()
	{
		Gun.y = Obstical.y - _gap + GetPieceHeight() / 2 + Gun.height / 2;
	}
}
