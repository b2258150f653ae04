/*
 * Serializable record of a player's aim style as an integer, starting at -1.
 */
using System;
using UnityEngine;


[Serializable]
public class PlayerConfigData
{
    public int aimStyle = -1;
}
