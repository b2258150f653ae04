/*
 * ImageCarousel subclass with no behaviour of its own beyond the base Awake.
 */
using InControl;
using UnityEngine;

public class StageCarousel : ImageCarousel
{
	#region
	#endregion

	#region Init
	protected override void Awake()
	{
		base.Awake();
	}
	#endregion
}
