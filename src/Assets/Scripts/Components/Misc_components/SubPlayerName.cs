/*
 * When enabled, replaces the %player placeholder in this text with the player's name, but only if
 * that player is enabled. Once replaced, later enables find no placeholder to change.
 */
using UnityEngine;

public class SubPlayerName : MonoBehaviour
{
	[SerializeField]
	private int playerId = -1;
	
	private tk2dTextMesh textMesh;

	public SubPlayerName()
	{
	}
	
	void Awake()
	{
		textMesh = GetComponent<tk2dTextMesh>();
	}
	
	void OnEnable()
	{
		if (Singleton<GameData>.Instance.IsPlayerEnabled(playerId))
		{
			textMesh.text = textMesh.text.Replace("%player", Singleton<GameData>.Instance.GetPlayerName(playerId));
		}
	}
}
