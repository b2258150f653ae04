/*
 * Base component that, on Start, finds the MessageManager component on the active object named
 * MessageManager, logs an error if none is found, then calls the OnStart hook.
 */
using UnityEngine;

public class MessageBehaviour : MonoBehaviour
{
	protected MessageManager Messenger;
	
	public void Start(){
		GameObject managerObject = GameObject.Find("MessageManager");
		if( managerObject ) Messenger = managerObject.GetComponent<MessageManager>();
		
		
		if( !Messenger ) Debug.LogError("Game.MessageManager could not be found.  Insure there is a Game object with a MessageManager script attached.");
		
		OnStart();
	}
	
	protected virtual void OnStart(){}
}
