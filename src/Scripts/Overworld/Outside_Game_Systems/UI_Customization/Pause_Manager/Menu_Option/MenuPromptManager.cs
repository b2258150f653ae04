/*
 * Turns three inspector-chosen prompt actions into short label strings once in Awake and exposes
 * them through read-only properties. Each slot is filled on its own, so any slot left at None
 * reads as an empty string.
 */
using UnityEngine;

public class MenuPromptManager : MonoBehaviour {

	private enum PromptAction
	{
		None,
		Back,
		RestoreDefaults,
		SaveGame,
		Faves
	}
	
	[SerializeField] private PromptAction promptAction2;
	[SerializeField] private PromptAction promptAction3;
	[SerializeField] private PromptAction promptAction4;
	
	private string action2Prompt = string.Empty;
	private string action3Prompt = string.Empty;
	private string action4Prompt = string.Empty;
	
	private void Awake()
	{
		InitPromptData( promptAction2, ref action2Prompt );
		InitPromptData( promptAction3, ref action3Prompt );
		InitPromptData( promptAction4, ref action4Prompt );
	}
	
	/// <summary>
	/// Writes through ref so one switch can fill any of the three slots; None and any unlisted
	/// value both clear the label to empty.
	/// </summary>
	private void InitPromptData( PromptAction action, ref string prompt )
	{
		switch ( action )
		{
		case PromptAction.Back:
			prompt = "back";
			break;
			
		case PromptAction.RestoreDefaults:
			prompt = "reset";
			break;
			
		case PromptAction.SaveGame:
			prompt = "save";
			break;
			
		case PromptAction.Faves:
			prompt = "faves";
			break;
			
		case PromptAction.None:
		default:
			prompt = string.Empty;
			break;
		}
	}
	
	public string Action2Prompt
	{
		get{ return action2Prompt; }
	}
	
	public string Action3Prompt
	{
		get{ return action3Prompt; }
	}
	
	public string Action4Prompt
	{
		get{ return action4Prompt; }
	}
}
