/*
 * Base class for screens. Subclasses override Start to build content, OnEnter for work on each
 * entry, Enabled to switch input, and Pause; all of these are empty here.
 */
using UnityEngine;

public class Page : FContainer {
	public Page ()
	{
	}

	public virtual void Start()
	{
	}
	
    public virtual void OnEnter()
    {
        
    }
    
    public virtual void Enabled(bool enabled)
    {
        
    }
    
    protected void EnableButton(FButton button, bool enabled)
    {
        if(button != null)
        {
            // Acts only on a real change. Disabling shrinks the hit rect to zero, and enabling
            // restores it from the sprite's texture rect.
            if(enabled && !button.isEnabled)
            {
                button.hitRect = button.sprite.textureRect;
                button.isEnabled = enabled;
            }
            else if(!enabled && button.isEnabled)
            {
                button.hitRect = new Rect(0,0,0,0);
                button.isEnabled = enabled;
            }
        }
    }
    
    public virtual void Pause()
    {
        
    }
}
