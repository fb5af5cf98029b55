using UnityEngine;

public class Coin : FSprite
{
	public Coin() : base("Coin_01")
	{
		Worth = 1;
	}
	
	public int Worth { get; set; }
	
	// In the coordinates of the coin's column.
	public Rect GetBoundRect()
	{
		return new Rect(x - width / 2, y - height / 2, width, height);
	}
}
