/*
 * Singleton exposing hooks for achievement-related events such as match end, shutouts, bank shots
 * and teleport shots; every method body is empty, so calls have no effect.
 */
using UnityEngine;

public class AchievementManager : Singleton<AchievementManager> 
{
	#region Touch
	public void Touch()
	{
	}
	#endregion
	
	#region Task
	public void OnMatchEnded()
	{
	}
	
	public void OnUniqueFavePlayed()
	{
	}
	
	public void OnBulletDefended()
	{
	}
	
	public void OnSuddenDeath()
	{
	}
	
	public void OnShutout()
	{
	}
	
	public void OnMaxSpeedSyncThrustStopped(float duration)
	{
	}
	
	public void OnDyeJob()
	{
	}
	
	public void OnBankShot()
	{
	}
	
	public void OnZapPadMultiWallop()
	{
	}
	
	public void OnTeleportShot()
	{
	}
	
	public void OnAllRulesUnlocked()
	{
	}
	#endregion
}
