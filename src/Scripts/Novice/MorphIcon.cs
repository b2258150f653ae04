/*
 * Swaps between two icon sprites. The primary plays its enter transition with the new icon while
 * the secondary exits. Once the enter completes, the two references trade places, so the next
 * switch enters the other sprite.
 */
using UnityEngine;

public class MorphIcon : MonoBehaviour {

	[SerializeField]
	tk2dSprite primaryIcon;
	[SerializeField]
	tk2dSprite secondaryIcon;

	public void SwitchToIcon (string iconName) {
		if (primaryIcon != null) {
			primaryIcon.SetSprite(iconName);
			Transition t = primaryIcon.GetComponent<Transition>();
			t.StartEnter();
			t.OnComplete += RefreshIconOrder;
		}
		if (secondaryIcon != null) {
			secondaryIcon.SetSprite(iconName);
			secondaryIcon.GetComponent<Transition>().StartExit();
		}
	}

	public void Hide () {
		if (primaryIcon != null) {
			Transition t = primaryIcon.GetComponent<Transition>();
			t.StartExit();
		}
		if (secondaryIcon != null) {
			Transition t = secondaryIcon.GetComponent<Transition>();
			t.StartExit();
		}
	}

	void RefreshIconOrder (Transition t) {
		if (t != null) { 
			// The handler removes itself, so a later completion of the same transition does not
			// swap the pair again.
			t.OnComplete -= RefreshIconOrder;
		}
		tk2dSprite temp = secondaryIcon;
		this.secondaryIcon = primaryIcon;
		this.primaryIcon = temp;
	}
}
