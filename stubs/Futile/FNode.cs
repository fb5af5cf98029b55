// Replacement for Futile's nodes (FNode, FContainer, FStage, FSprite, FLabel, FButton): a real scene
// graph of positions, scales, parents, visibility and drawing order, written from the game's calls.
// Art is missing: every atlas element is a blank 64x64 placeholder, and a label's glyphs are
// placeholders 16 wide and 32 high a line, so that sizes and hit tests are computed from the nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FNode
{
	public float x;
	public float y;
	public float scale = 1.0f;
	public float rotation;
	public float alpha = 1.0f;
	public bool isVisible = true;
	public float sortZ;

	internal int depth;
	internal bool isSingleTouchable;
	private Action _updateHandler;

	public FContainer container { get; internal set; }

	internal bool isOnStage
	{
		get
		{
			FNode node = this;
			while (node.container != null)
				node = node.container;
			return node == Futile.stage;
		}
	}

	public Vector2 LocalToStage(Vector2 localPoint)
	{
		Vector2 point = new Vector2(x + localPoint.x * scale, y + localPoint.y * scale);
		return container == null ? point : container.LocalToStage(point);
	}

	public Vector2 GlobalToLocal(Vector2 globalPoint)
	{
		Vector2 point = container == null ? globalPoint : container.GlobalToLocal(globalPoint);
		return new Vector2((point.x - x) / scale, (point.y - y) / scale);
	}

	// Called each frame while the node is on the stage.
	public void ListenForUpdate(Action handler)
	{
		_updateHandler = handler;
	}

	// The device's screen never changes size, so the handler is never called.
	public void ListenForResize(Action<bool> handler)
	{
	}

	public void EnableSingleTouch()
	{
		isSingleTouchable = true;
	}

	internal void SignalUpdate()
	{
		if (_updateHandler != null)
			_updateHandler();
	}
}

public class FContainer : FNode
{
	private List<FNode> _children = new List<FNode>();
	public bool shouldSortByZ;

	public void AddChild(FNode node)
	{
		if (node.container != null)
			node.container.RemoveChild(node);
		_children.Add(node);
		node.container = this;
	}

	public void RemoveChild(FNode node)
	{
		if (node != null && node.container == this)
		{
			_children.Remove(node);
			node.container = null;
		}
	}

	// Adds the nodes below this one in drawing order: children in the order they were added, or by
	// sortZ when shouldSortByZ is set, each followed by its own children.
	internal void CollectNodes(List<FNode> nodes, bool shownOnly)
	{
		IEnumerable<FNode> children = shouldSortByZ ? _children.OrderBy(child => child.sortZ) : _children;
		foreach (FNode child in children.ToList())
		{
			if (shownOnly && !child.isVisible)
				continue;
			nodes.Add(child);
			if (child is FContainer)
				((FContainer)child).CollectNodes(nodes, shownOnly);
		}
	}
}

public class FStage : FContainer
{
	// The nodes that are drawn (visible, and all their parents visible), in drawing order. A node's
	// place in this list is its depth, which a button takes as its touch priority.
	public List<FNode> DrawnNodes()
	{
		List<FNode> nodes = new List<FNode>();
		CollectNodes(nodes, true);
		for (int i = 0; i < nodes.Count; i++)
			nodes[i].depth = i;
		return nodes;
	}
}

public class FSprite : FNode
{
	private static float kPlaceholderSize = 64.0f;

	public Color color = new Color(1, 1, 1, 1);

	public string elementName { get; private set; }

	public FSprite(string elementName)
	{
		SetElementByName(elementName);
	}

	public void SetElementByName(string elementName)
	{
		this.elementName = elementName;
	}

	public float width { get { return kPlaceholderSize * scale; } }
	public float height { get { return kPlaceholderSize * scale; } }

	// The element's rect in the sprite's own coordinates, centred on the node.
	public Rect textureRect { get { return new Rect(-kPlaceholderSize / 2, -kPlaceholderSize / 2, kPlaceholderSize, kPlaceholderSize); } }
}

public enum FLabelAlignment
{
	Center,
	Left,
	Right
}

public class FLabel : FNode
{
	private static float kGlyphWidth = 16.0f;
	private static float kLineHeight = 32.0f;

	public string fontName;
	public string text;
	public FLabelAlignment alignment = FLabelAlignment.Center;
	public Color color = new Color(1, 1, 1, 1);

	public FLabel(string fontName, string text)
	{
		this.fontName = fontName;
		this.text = text;
	}

	// The text's rect in the label's own coordinates: centred vertically, and placed on x by the
	// alignment.
	public Rect textRect
	{
		get
		{
			string[] lines = text.Split('\n');
			float width = lines.Max(line => line.Length) * kGlyphWidth;
			float height = lines.Length * kLineHeight;
			float left = alignment == FLabelAlignment.Left ? 0 : (alignment == FLabelAlignment.Right ? -width : -width / 2);
			return new Rect(left, -height / 2, width, height);
		}
	}
}

public class FButton : FContainer, FSingleTouchableInterface
{
	public Rect hitRect;
	public bool isEnabled = true;

	// Raised when a touch that began on the button ends on it.
	public event Action<FButton> SignalRelease;

	public FSprite sprite { get; private set; }

	public FButton(string upElementName)
	{
		sprite = new FSprite(upElementName);
		AddChild(sprite);
		hitRect = sprite.textureRect;
		EnableSingleTouch();
	}

	int FSingleTouchableInterface.touchPriority { get { return depth; } }

	bool FSingleTouchableInterface.HandleSingleTouchBegan(FTouch touch)
	{
		return isEnabled && hitRect.Contains(GlobalToLocal(touch.position));
	}

	void FSingleTouchableInterface.HandleSingleTouchEnded(FTouch touch)
	{
		if (hitRect.Contains(GlobalToLocal(touch.position)) && SignalRelease != null)
			SignalRelease(this);
	}

	void FSingleTouchableInterface.HandleSingleTouchMoved(FTouch touch)
	{
	}

	void FSingleTouchableInterface.HandleSingleTouchCanceled(FTouch touch)
	{
	}
}
