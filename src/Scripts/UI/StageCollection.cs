/*
 * Drives stage selection: it spawns one thumbnail per stage, keeps them in a row around the active
 * one, moves the selection with any device's left stick, and on a confirm press stores the index
 * as the sector number and loads "GameScene". Each Update rewrites the stage name, reads input
 * after a short start delay and lays out the row again, so the spacing follows thumbnails whose
 * scale is still animating.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageCollection : MonoBehaviour {
  [SerializeField]
  private float offsetX = 80f;
  private List<GameObject> stageThumbnails;
  private tk2dTextMesh stageNameText;
  private int activeThumbnailIndex = -1;
  private float moveOffset;
  private float thumbnailMaxWidth;
  private float lastInputX = 0f;
  private GameObject stageThumbnail;
  private int numDevices;
  private DeviceManager deviceMgr;
  private Move moveScript;

  private float elapsed = 0f;

  private void Start() {
    stageThumbnails = new List<GameObject>();
    stageThumbnail = (GameObject)Resources.Load("Prefabs/UI/Stage Select/StageThumbnail");
    stageNameText = GameObject.Find("StageName").GetComponent<tk2dTextMesh>();
    // This is the full unscaled width of the prefab's sprite; the scaled widths used later are
    // this times each thumbnail's x scale.
    thumbnailMaxWidth = stageThumbnail.GetComponent<tk2dSprite>().GetBounds().extents.x * 2f;
    Debug.Log(thumbnailMaxWidth);

    InitThumbnails();
    activeThumbnailIndex = 0;

    deviceMgr = Singleton<DeviceManager>.Instance;
    // The device count is read once here, and HandleInput loops over this cached number.
    numDevices = deviceMgr.NumDevices;

    moveScript = GetComponent<Move>();
    // This is how far the collection shifts per index step. With a width of 400 and offsetX 80 it
    // is 200 + 160 = 360, so index 2 targets x -720.
    moveOffset = thumbnailMaxWidth * 0.5f + offsetX*2f;

    RepositionThumbnails();
  }

  private void Update() {
    stageNameText.text = stageThumbnails[activeThumbnailIndex].GetComponent<StageThumbnail>().StageName;
    // Input waits 0.33 seconds after start. elapsed is never reset, so after that input is read
    // every frame.
    if(elapsed < 0.33f) {
      elapsed += Time.deltaTime;
    } else {
      HandleInput();
    };
    RepositionThumbnails();
  }

  // handles input for navigating between thumbnails
  private void HandleInput() {
    float inputX = 0f;
    int firstPlayerId = -1;
    // The first present device with a nonzero stick x wins. A device's confirm press only counts
    // while its stick is centered and no earlier device was pushed.
    for(int i = 0; i < numDevices; i++) {
      InControl.InputDevice device = deviceMgr.GetDevice(i);
      if(device == null) {   // if this device has been removed, we don't want to worry about it at all
        continue;
      };
      inputX = device.LeftStick.Vector.x;
      if(inputX != 0f) {
        firstPlayerId = i;
        break;
      } else {
        if(device.Action1.WasPressed) { // confirm on A/return
          Debug.Log(activeThumbnailIndex);
          Singleton<GameData>.Instance.SectorNumber = activeThumbnailIndex;
          Application.LoadLevel("GameScene");
          return;
        };
      };
    };

    // process changes to the active thumbnail index
    if(lastInputX == 0f && inputX != 0f) {
      // This is reached only when last frame's x was zero and this frame's is not, so a held stick
      // moves just one step. The index is clamped to the range 0 through C.NumStages - 1.
      int lastActiveThumbnailIndex = activeThumbnailIndex;
      if(inputX < 0f) {
        if(activeThumbnailIndex > 0) {
          --activeThumbnailIndex;
        };
      } else if(inputX > 0f) {
        if(activeThumbnailIndex < C.NumStages - 1) {
          ++activeThumbnailIndex;
        };
      };
      if(lastActiveThumbnailIndex != activeThumbnailIndex) {
        stageThumbnails[lastActiveThumbnailIndex].GetComponent<StageThumbnail>().Unfocus();
        stageThumbnails[activeThumbnailIndex].GetComponent<StageThumbnail>().Focus();
        moveScript.TargetPos = new Vector2(-moveOffset * activeThumbnailIndex,
                                             transform.position.y);
        moveScript.Activate();
        stageNameText.text = stageThumbnails[activeThumbnailIndex].GetComponent<StageThumbnail>().StageName;
      };
    };

    lastInputX = inputX;
  }

  // instantiates all the stage thumbnail objects
  private void InitThumbnails() {
    for(int i = 0; i < C.NumStages; i++) {
      GameObject thumbnail = Instantiate(stageThumbnail) as GameObject;
      thumbnail.transform.parent = transform;
      thumbnail.transform.localPosition = new Vector3(thumbnail.transform.position.x,
                                                      0f, thumbnail.transform.position.z);
      // Only index 0 starts at full size, matching the initial active index; the rest start at
      // 0.25, the thumbnail's unfocused scale.
      if(i == 0) {
        thumbnail.transform.localScale = new Vector2(1f, 1f);
      } else {
        thumbnail.transform.localScale = new Vector2(0.25f, 0.25f);
      };
      StageThumbnail stageThumbnailScript = thumbnail.GetComponent<StageThumbnail>();
      stageThumbnailScript.ThumbnailIndex = i;

      // start up and shut down object (ensures its Awake() method is called)
      thumbnail.SetActive(false);
      thumbnail.SetActive(true);

      stageThumbnails.Add(thumbnail);
    }
  }

  // repositions all the thumbnails to be appropriately aligned
  private void RepositionThumbnails() {
    int listSize = stageThumbnails.Count;
    GameObject activeObject = stageThumbnails[activeThumbnailIndex];

    // The active thumbnail is pinned at world x 0 only while the collection isn't moving; during a
    // move it travels with its parent.
    if(!moveScript.IsActive) {
      activeObject.transform.position = new Vector3(0f, activeObject.transform.position.y, activeObject.transform.position.z);
    };

    // Left neighbors go outward from the active one, each placed from its just-placed right
    // neighbor, with half of both widths plus offsetX between their centers. For an active
    // thumbnail at 0 that is 400 wide, a neighbor at 0.25 scale (100 wide) lands at 0 - (200 + 50
    // + 80) = -330.
    for(int i = activeThumbnailIndex - 1; i >= 0; i--) {
      GameObject rightThumbnail = stageThumbnails[i+1];
      GameObject leftThumbnail = stageThumbnails[i];

      float rightThumbnailWidth = rightThumbnail.transform.localScale.x * thumbnailMaxWidth;
      float leftThumbnailWidth = leftThumbnail.transform.localScale.x * thumbnailMaxWidth;
      float newX = rightThumbnail.transform.position.x - (rightThumbnailWidth * 0.5f + leftThumbnailWidth * 0.5f + offsetX);
      leftThumbnail.transform.position = new Vector3(newX,
                                                     leftThumbnail.transform.position.y,
                                                     leftThumbnail.transform.position.z);
    };

    // Right neighbors mirror this, walking up from the active index.
    for(int i = activeThumbnailIndex + 1; i < listSize; i++) {
      GameObject leftThumbnail = stageThumbnails[i-1];
      GameObject rightThumbnail = stageThumbnails[i];

      float leftThumbnailWidth = leftThumbnail.transform.localScale.x * thumbnailMaxWidth;
      float rightThumbnailWidth = rightThumbnail.transform.localScale.x * thumbnailMaxWidth;
      float newX = leftThumbnail.transform.position.x + leftThumbnailWidth * 0.5f + rightThumbnailWidth * 0.5f + offsetX;
      rightThumbnail.transform.position = new Vector3(newX,
                                                      rightThumbnail.transform.position.y,
                                                      rightThumbnail.transform.position.z);
    };
  }
}
