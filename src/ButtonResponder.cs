/*
 * Declares the three string-keyed button callbacks and gives Touchable subclasses empty virtual
 * versions, so each overrides only the actions it handles.
 */
using UnityEngine;

public interface IButtonResponder
{
	void ButtonPress( string inAction );
	void ButtonRelease( string inAction );
	void ButtonCommand( string inCommand );
}

public class ButtonResponder : Touchable, IButtonResponder
{
	#region Callback Methods
		
	public virtual void ButtonPress( string inAction )
	{
	}
	
	public virtual void ButtonRelease( string inAction )
	{
	}
	
	public virtual void ButtonCommand( string inCommand )
	{
	}
	
	#endregion
}
