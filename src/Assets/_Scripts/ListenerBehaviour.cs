/*
 * Base for components whose subclasses fill listeners in AddListeners; the list is registered with
 * the MessageManager after Start, removed on disable and registered again on enable.
 */
using System.Collections.Generic;

public abstract class ListenerBehaviour : MessageBehaviour
{
	protected List<Listener> listeners;
	protected int numListeners;
	
	protected abstract void AddListeners();
	
	protected override void OnStart()
	{
		listeners = new List<Listener>();
		AddListeners();
		// Only the listeners added by AddListeners are counted, so entries appended later are
		// never registered or removed.
		numListeners = listeners.Count;
		RegisterListeners();
	}
	
	protected virtual void OnEnable()
	{
		// OnEnable runs before Start, while listeners is still null and Messenger unset, so the
		// first registration waits for OnStart.
		if( listeners == null ) return;
		RegisterListeners();
	}
	
	protected virtual void OnDisable()
	{
		if( listeners == null ) return;
		RemoveListeners();
	}
	
	void RegisterListeners()
	{
		for( int i = 0; i < numListeners; i++ )
			Messenger.RegisterListener( listeners[ i ] );
	}
	
	void RemoveListeners()
	{
		for( int i = 0; i < numListeners; i++ )
			Messenger.RemoveListener( listeners[ i ] );
	}
}
