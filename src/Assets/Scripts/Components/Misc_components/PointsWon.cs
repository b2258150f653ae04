/*
 * Shows the points a player earned for their rank and drops the label off screen using a Move
 * component. Fall stores the position at the time of the call in origPos. OnEnable restores that
 * position and re-enables the renderer.
 */
using UnityEngine;

public class PointsWon : MonoBehaviour
{
	private tk2dTextMesh textMesh;
	private Move moveScript;
	
	private Vector3 origPos = Vector3.zero;
	
	public PointsWon()
	{
	}
	
	void Awake()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		moveScript = GetComponent<Move>();
		origPos = transform.position;
	}
	
	void OnEnable()
	{
		transform.position = origPos;
		GetComponent<MeshRenderer>().enabled = true;
	}
	
	public void RefreshPointsWon(int playerId)
	{
		// The player's rank from GameData indexes the C.RankValues table.
		int points = C.RankValues[Singleton<GameData>.Instance.GetPlayerRank(playerId)];
		textMesh.text = points.ToString();
	}
	
	public void Fall()
	{
		// Only y changes; x and z are kept, so the label falls straight down to y = -680.
		moveScript.TargetPos = new Vector3(transform.position.x, -680.0f, transform.position.z);
		moveScript.Activate();
		
		origPos = transform.position;
	}
}
