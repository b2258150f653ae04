using System;
using UnityEngine;

using C = GameplayConstants;

[Serializable]
public class PlayerConfigData
{
    public int aimStyle = -1;
}
