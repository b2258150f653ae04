/*
 * Moves its object upward at scrollSpeed units per second while scrolling is on, and Reset puts it
 * back at the position it had on wake. Reset also shifts each child Transition that has a Move
 * component by the distance scrolled, so those children keep the world position they had reached.
 */
using UnityEngine;

public class AutoScroll : MonoBehaviour {
    [SerializeField] float scrollSpeed = 500f;

    bool            isScrolling      = false;
    Vector3         scrollVector     = Vector3.zero;
    Vector3         startPos		 = Vector3.zero;
    Transition[]	transitions;

    void Awake() {
        scrollVector = new Vector3(0.0f, scrollSpeed, 0.0f);
        startPos = this.transform.position;
		transitions = FindHelper.FindComponentsInChildren<Transition>(this.transform);
    }

    public void StartScroll() {
        isScrolling = true;
    }

    public void StopScroll() {
        isScrolling = false;
    }

    public void Reset() {
        Vector3 offset = transform.position - startPos;
        this.transform.position = startPos;

		if(transitions != null) {
			for(int i = 0; i < transitions.Length; i++) {
				if(transitions[i].GetComponent<Move>() != null) {
					transitions[i].transform.position += offset;
				}
			}
		}
    }

    void Update() {
        if(isScrolling) {
            // Frame-rate independent: at 500 units per second, a 0.02 s frame moves the object 10
            // units.
            this.transform.position += scrollVector * Time.deltaTime;
        }
    }
}
