// Replacement for the Futile 2D framework (Futile, FutileParams, the screen, the atlas manager,
// touches): a small working version written from the game's calls. Init picks the resolution level
// for the device screen; each frame, Update hands the engine's touches to the single-touchables on
// the stage, highest touchPriority first, then calls the update listeners of the nodes on the stage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FResolutionLevel
{
	public float maxLength;
	public float displayScale;
	public string resourceSuffix;
}

public class FutileParams
{
	internal List<FResolutionLevel> resolutionLevels = new List<FResolutionLevel>();
	public Vector2 origin;

	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown)
	{
	}

	public void AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
	{
		FResolutionLevel level = new FResolutionLevel();
		level.maxLength = maxLength;
		level.displayScale = displayScale;
		level.resourceSuffix = resourceSuffix;
		resolutionLevels.Add(level);
	}
}

public class FScreen
{
	public float width;
	public float height;
	public float halfWidth;
	public float halfHeight;

	public FScreen(float width, float height)
	{
		this.width = width;
		this.height = height;
		halfWidth = width / 2;
		halfHeight = height / 2;
	}
}

// Art is missing: nothing is read, the manager only records what was asked for.
public class FAtlasManager
{
	public List<string> loaded = new List<string>();

	public void LoadAtlas(string atlasPath)
	{
		loaded.Add(atlasPath);
	}

	public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY)
	{
		loaded.Add(name);
	}
}

public class FTouch
{
	public Vector2 position;
}

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
	int touchPriority { get; }
}

public static class RectExtensions
{
	public static bool CheckIntersect(this Rect rect, Rect other)
	{
		return rect.x < other.x + other.width && other.x < rect.x + rect.width && rect.y < other.y + other.height && other.y < rect.y + rect.height;
	}
}

public class Futile : MonoBehaviour
{
	// The device: a phone held in landscape.
	private static float kDeviceWidth = 480.0f;
	private static float kDeviceHeight = 320.0f;

	public static Futile instance;
	public static FScreen screen;
	public static FStage stage;
	public static FAtlasManager atlasManager;
	public static string resourceSuffix;

	private float _displayScale = 1.0f;
	private FSingleTouchableInterface _touchTarget;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
		stage = null;
	}

	// Takes the first level whose length reaches the device's longer side, else the last one.
	public void Init(FutileParams futileParams)
	{
		List<FResolutionLevel> levels = futileParams.resolutionLevels;
		FResolutionLevel level = levels.FirstOrDefault(candidate => candidate.maxLength >= Math.Max(kDeviceWidth, kDeviceHeight)) ?? levels.Last();
		_displayScale = level.displayScale;
		resourceSuffix = level.resourceSuffix;
		screen = new FScreen(kDeviceWidth / _displayScale, kDeviceHeight / _displayScale);
		stage = new FStage();
		atlasManager = new FAtlasManager();
	}

	private void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			FTouch fTouch = new FTouch();
			fTouch.position = new Vector2(touch.position.x / _displayScale, touch.position.y / _displayScale);
			if (touch.phase == TouchPhase.Began)
			{
				_touchTarget = null;
				IEnumerable<FSingleTouchableInterface> touchables = stage.DrawnNodes().Where(node => node.isSingleTouchable).OfType<FSingleTouchableInterface>();
				foreach (FSingleTouchableInterface touchable in touchables.OrderByDescending(touchable => touchable.touchPriority).ToList())
				{
					if (touchable.HandleSingleTouchBegan(fTouch))
					{
						_touchTarget = touchable;
						break;
					}
				}
			}
			else if (_touchTarget != null)
			{
				FSingleTouchableInterface target = _touchTarget;
				_touchTarget = null;
				target.HandleSingleTouchEnded(fTouch);
			}
		}

		List<FNode> nodes = new List<FNode>();
		stage.CollectNodes(nodes, false);
		foreach (FNode node in nodes)
		{
			if (node.isOnStage)
				node.SignalUpdate();
		}
	}
}
