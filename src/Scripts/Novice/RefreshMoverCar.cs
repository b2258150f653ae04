/*
 * Restyles one mover car for an obstacle type. Setting MoverType swaps the body sprite and picks
 * the body and indicator colors from arrays indexed by the type's numeric value.
 */
using UnityEngine;

public class RefreshMoverCar : MonoBehaviour {

	C.ObstacleType moverType;
	[SerializeField]
	Color[] colors;
	[SerializeField]
	Color[] indicatorColors;

	tk2dSprite sprite;
	MoverIndicatorManager indicators;

	void Awake () {
		this.sprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Image"); 
		indicators = GetComponentInChildren<MoverIndicatorManager>();
	}

	void Start() {
		this.RefreshImage();
	}

	void RefreshImage () {
		switch (moverType) {
		// Any type other than Bouncy uses the deadly body, including the default value before
		// MoverType is set.
		default:
			sprite.SetSprite("moverBody_deadly");
			break;
		case C.ObstacleType.Bouncy:
			sprite.SetSprite("moverBody_bounce");
			break;
		}
	}

	void RefreshColor () {
		if (sprite == null) {
			return;
		}

		int index = (int)this.moverType;
		// An index outside the array logs an error and leaves the current color unchanged.
		if (index < 0 || index >= colors.Length) {
			Debug.LogError("Invalid Mover Color");
			return;
		}
		sprite.color = this.colors[index];
	}

	void RefreshIndicatorColors () {
		if (indicators == null) {
			return;
		}

		int index = (int)this.moverType;
		if (index < 0 || index >= indicatorColors.Length) {
			Debug.LogError("Invalid Mover Indicator Color");
			return;
		}
		indicators.InidicatorColor = this.indicatorColors[index];
	}

	public C.ObstacleType MoverType {
		set { 
			this.moverType = value;
			this.RefreshImage();
			this.RefreshColor();
			this.RefreshIndicatorColors();
		}
	}

}
