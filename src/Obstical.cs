/*
 * Holds one obstacle's top and bottom rectangles and collision polygons, an optional tween chain,
 * and flags for collidability and being passed.
 */
using UnityEngine;

public class Obstical : FContainer
{
	public Obstical()
	{
		Tween = null;
		Collidable = true;
		Passed = false;
	}
	
	#region Properties
	public Rect TopRect { get; set; }
	public Rect BottomRect { get; set; }
	
	public TweenChain Tween { get; set; }
	
	public bool Collidable { get; set; }
	public WTPolygonSprite TopCollision { get; set; }
	public WTPolygonSprite BottomCollision { get; set; }
	
	public bool Passed { get ; set; }
	#endregion
	
}
