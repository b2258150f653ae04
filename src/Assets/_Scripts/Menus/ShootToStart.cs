/*
 * Lobby button that a player locks in by hitting it with their own bullet and leaves with their
 * Back control. Locking in shrinks it with an overshooting ease and plays the sound at normal
 * pitch. Backing out restores full scale, plays the sound at a lower pitch, and raises its own
 * event, as locking in does. IgnoreInputs suspends only the Back check, so bullet hits still lock
 * in.
 */
using UnityEngine;
using InControl;

public class ShootToStart : LobbyButton {
    public delegate void LockInAction();
    public LockInAction OnLockIn;
    public LockInAction OnBackOut;

    bool lockedIn;
    bool ignoreInputs;

    Vector2 origPos = Vector2.zero;

    protected override void Awake() {
        origPos = transform.position;

        base.Awake();
    }

    public override void HandleBulletCollision(GameObject player) {
        // Hits from other players' bullets, and repeat hits while locked in, are ignored.
        if (player.GetComponentInChildren<PlayerData>().PlayerID == playerId && lockedIn == false) {
            LockIn();
        }
    }

    public void IgnoreInputs(bool ignore) {
        ignoreInputs = ignore;
    }

    void Update() {
        InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
        // Back is polled only while a device is attached and inputs are not ignored, and it acts
        // only when the button is locked in.
        if (device == null || ignoreInputs == true) {
            return;
        }

        if (device.DeviceClass == InputDeviceClass.Keyboard) {
            PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);

            if (actionSet.Back.WasPressed && lockedIn) {
                BackOut();
            }
        }
        else {
            InputControlType back = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, C.InputActions.Back);

            if (device.GetControl(back).WasPressed && lockedIn) {
                BackOut();
            }
        }
    }

    void LockIn() {
        scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
        scaleScript.TargetScale = new Vector2(0.715f, 0.715f);
        scaleScript.Activate();

        lockedIn = true;

        audioSource.pitch = 1;
        audioSource.Play();

        if (OnLockIn != null) {
            OnLockIn();
        }
    }

    void BackOut() {
        scaleScript.EaseType = Interpolate.EaseType.EaseInBack;
        scaleScript.TargetScale = new Vector2(1, 1);
        scaleScript.Activate();

        lockedIn = false;

        audioSource.pitch = 0.75f;
        audioSource.Play();

        if (OnBackOut != null) {
            OnBackOut();
        }
    }
}
