/*
 * Keeps a list of listeners and routes each sent message, by its name, to the named method on
 * every matching listener's object and that object's children.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MessageManager : MonoBehaviour
{
	List<Listener> listeners = new List<Listener>();

	/// <summary>
	/// A listener is dropped when one for the same object and name is already registered, even if
	/// its method differs.
	/// </summary>
	public void RegisterListener (Listener l)
	{
		// check for duplicates
		if (!listeners.Any (listener => listener.ForwardToObject == l.ForwardToObject && listener.ListenFor == l.ListenFor))
						listeners.Add (l);
	}
	
	public void RemoveListener (Listener l)
	{
		listeners.Remove (l);
	}

	public void SendToListeners (Message m)
	{
		// FindAll copies the matches first, so listeners added or removed during a broadcast don't
		// change this pass.
		List<Listener> listenerForMessage = listeners.FindAll (l => l.ListenFor == m.MessageName);
		int length = listenerForMessage.Count;
		for (int i = 0; i < listenerForMessage.Count; i++) {
			Listener l = listenerForMessage [i];
			l.ForwardToObject.BroadcastMessage ( l.ForwardToMethod, m, SendMessageOptions.DontRequireReceiver);
		}
	}	

	
}
