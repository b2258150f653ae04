/*
 * Serializable plain data holder for a jagged string array and an integer array.
 */
using System;

[Serializable]
public class FavesData
{
	public string[][] faves;
	public int[] playcounts;
}
