/*
 * Handles one stage thumbnail. Focus and Unfocus give its Scale component a target of 1 or 0.25
 * and activate it. Refresh runs in Start and in every Update; it reads the name from C.StageNames
 * and plays the overlay animation "thumbnail_" plus the index.
 */
using UnityEngine;

public class StageThumbnail : MonoBehaviour {
  private const float UnfocusedScale = 0.25f;
  private const float FocusedScale = 1f;
  private Scale scaleScript;
  private GameObject overlay;
  private string stageName = string.Empty;
  private int thumbnailIndex = -1;

  /// <summary>
  /// This must be set before Start runs, since Refresh indexes by it; StageName stays empty until
  /// then.
  /// </summary>
  public int ThumbnailIndex { set { thumbnailIndex = value; } }

  private void Start() {
    scaleScript = gameObject.GetComponent<Scale>();
    Transform overlayTransform = transform.FindChild("StageOverlay");
    overlay = overlayTransform.gameObject;

    Refresh();
  }

  private void Update() {
    Refresh();
  }

  public void Focus() {
    scaleScript.TargetScale = new Vector2(FocusedScale, FocusedScale);
    scaleScript.Activate();
  }

  public void Unfocus() {
    scaleScript.TargetScale = new Vector2(UnfocusedScale, UnfocusedScale);
    scaleScript.Activate();
  }

  private void Refresh() {
    stageName = C.StageNames[thumbnailIndex];

    tk2dSpriteAnimator overlayAnimator = overlay.GetComponent<tk2dSpriteAnimator>();
    overlayAnimator.Play("thumbnail_" + thumbnailIndex);
  }

  public string StageName { get { return stageName; } }
}
