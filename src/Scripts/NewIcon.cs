/*
 * Marker shown only while the unlock manager reports the notification for associatedUnlock as
 * visible. Hide marks the notification hidden at once, but keeps the mesh visible until the
 * attached Transition next completes.
 */
using UnityEngine;

public class NewIcon : MonoBehaviour {
	[SerializeField]
	private string associatedUnlock = string.Empty;
	private Transition transition;
	private MeshRenderer meshRenderer;

	private void Awake() {
		transition = GetComponent<Transition>();
		meshRenderer = GetComponent<MeshRenderer>();
		if(Singleton<UnlockManager>.Instance.IsUnlockNotificationVisible(associatedUnlock)) {
			meshRenderer.enabled = true;
		}
		else {
			meshRenderer.enabled = false;
		}
	}

	public void Hide() {
		transition.OnComplete += HideForever;
		Singleton<UnlockManager>.Instance.HideNotification(associatedUnlock);
	}

	private void HideForever(Transition t) {
		t.OnComplete -= HideForever;
		meshRenderer.enabled = false;
	}
}
