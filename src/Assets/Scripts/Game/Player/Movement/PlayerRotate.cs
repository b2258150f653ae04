using UnityEngine;
using InControl;

public class PlayerRotate : MonoBehaviour {

    private bool rotating;                  //when player is "holding" a direction ("charging up"/accelerating)
    private float rotationDir;              //-1 = left, 1 = right, 0 = no movement

    private float angularVelocity;          //Angle added to the ship's current rotation each frame
    [SerializeField] private float attackTime = 0.33f;      //Time the player starts ramping up to the rotationSpeed
    [SerializeField] private float maxRotationSpeed = 6f;   //the player's rotationSpeed is capped at this variable
    private float rotationSpeed;            //the rotational speed the player has right now - let's us calculate attack time
    private float elapsed = 0f;              //how long the player has been holding left/right
    private float targetRotation;           //absolute rotation of the player, moving from zero to three-sixty

    ////Our references


    private Rigidbody2D rbody;
    private PlayerConfig playerConfig;
    private PlayerInput playerInput;
    private PlayerSpawn playerSpawn;


    private float cachedTarget = 0;

	void Awake()
    {
        rbody = GetComponentInParent<Rigidbody2D>();
        playerConfig = GetComponent<PlayerConfig>();
        playerInput = GetComponent<PlayerInput>();
        playerSpawn = GetComponent<PlayerSpawn>();
    }

	void OnEnable()
    {
        playerInput.HandleClassicAimLPressed += RotateLeft; //if it's a tap, or moving stick
        playerInput.HandleClassicAimRPressed += RotateRight;
        playerInput.HandleClassicAimLReleased += StopRotation;  //if it's a tap, or all the way to neutral
        playerInput.HandleClassicAimRReleased += StopRotation;
        playerInput.OnModernAimChanged += HandleModernAimChanged; //left-hand stick


        // Respawn clears direction, ramp and the rotating flag.
        playerSpawn.OnPlayerSpawn += StopRotation;  //somebody reset us and we're paused

        //if we get hit, we want to stop trying to spin
        HandleBulletHit bHit = GetComponentInParent<HandleBulletHit>();
        // HandleBulletHit is optional in the parents. Without it, knockback does not stop
        // rotation.
        if (bHit != null)
        {
            bHit.OnKnockback += HandleBulletKnockback;
        }
	}

    void OnDisable()
    {
        playerInput.HandleClassicAimLPressed -= RotateLeft; //if it's a tap, or moving stick
        playerInput.HandleClassicAimRPressed -= RotateRight;
        playerInput.HandleClassicAimLReleased -= StopRotation;  //if it's a tap, or all the way to neutral
        playerInput.HandleClassicAimRReleased -= StopRotation;
        playerInput.OnModernAimChanged -= HandleModernAimChanged; //left-hand stick


        playerSpawn.OnPlayerSpawn -= StopRotation;  //somebody reset us and we're paused

        //if we get hit, we want to stop trying to spin
        HandleBulletHit bHit = GetComponentInParent<HandleBulletHit>();
        if (bHit != null)
        {
            bHit.OnKnockback -= HandleBulletKnockback;
        }
    }

    void Start()
    {
        float rot = rbody.rotation;
        // The target starts at the current heading, so nothing turns until input arrives. Clamping
        // here keeps later equality checks within 0-360.
        rot = targetRotation = ClampAngle(rot);
        rbody.rotation = rot;
    }
	
	// Update is called once per frame
    void Update()
    {
        // Update does no rotation while online.
        if (Singleton<GameData>.Instance.IsOnline) return;
        //Rotation cannot happen if this player's been paused (by us or by someone else) or ifwe're not actually playing a round - hidden
        if(!rotating || !GetComponent<MeshRenderer>().enabled || Singleton<PauseManager>.Instance.Paused) return;
        
        float rot = ClampAngle(rbody.rotation);
        float dTime = Time.deltaTime;
        float newRot = rot;
        // With no device found this stays Modern. A keyboard always rotates Classic, whatever the
        // configured aim style.
        C.AimStyle aimStyle = C.AimStyle.Modern;
        InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(GetComponent<PlayerData>().PlayerID);
        if (device != null)
        {
            if (device.DeviceClass == InputDeviceClass.Keyboard)
            {
                aimStyle = C.AimStyle.Classic;
            }
            else
            {
                aimStyle = playerConfig.AimStyle;
            }
        }
           

        // The ramp advances before the step, so the first frame after a press already moves.
        UpdateRotationSpeed(dTime);
        newRot = UpdateRotation(rot, targetRotation, rotationSpeed, rotationDir, aimStyle, dTime);

        rbody.rotation = newRot;

        // No movement this frame (for example a Classic direction of 0) pins the target to the
        // current angle, so the check below stops rotation.
        if (newRot == rot)
        {
            targetRotation = rbody.rotation;
        }

        //Finally, halt rotation if we've reached the target
        if (rbody.rotation == targetRotation && rotating)
        {
            StopRotation();
        }
    }

    /// <summary>
    /// Increments our rotationSpeed every frame. rotationSpeed gets reset when we STOP rotating
    /// </summary>
    private void UpdateRotationSpeed(float deltaTime)
    {
        // Linear ramp over attackTime. Speed is in degrees per second because callers multiply it
        // by deltaTime. With the defaults, one 0.033 s frame gives 6 * 0.1 = 0.6.
        if (elapsed < attackTime)
        {
            elapsed += deltaTime;
            float percentMax = elapsed / attackTime;

            rotationSpeed = maxRotationSpeed * percentMax;
        }
        else
        {
            rotationSpeed = maxRotationSpeed;
        }
    }

    /// <summary>
    /// Sets target angle to where player's pointing on new input function
    /// http://answers.unity3d.com/questions/178134/2d-direction-and-rotation.html
    /// </summary>
    private void HandleModernAimChanged(Vector2 lStick)
    {
        // Ignored unless the configured aim is Modern, even though Update may still turn a
        // keyboard player Classic-style.
        if (playerConfig.AimStyle != C.AimStyle.Modern) return;

        float initialAngle = rbody.rotation;
        Vector2 aimVector = lStick;
        C.AimStyle aimStyle = playerConfig.AimStyle;

        TargetRotation = DetermineTargetRotation(initialAngle, aimVector, aimStyle:aimStyle);

        if (targetRotation != rbody.rotation)
        {
            rotating = true;
        }
        else
        {
            StopRotation();
        }
    }

    

    /// <summary>
    ///     Determines a ship's target rotation from a given initialAngle and corresponding vector parameter.
    /// </summary>
    public static float DetermineTargetRotation(float initialAngle, Vector2 aimVector, float speed = 0f, float direction = 0f, C.AimStyle aimStyle = C.AimStyle.Modern)
    {
        float angle = initialAngle;

        switch (aimStyle)
        {
            case C.AimStyle.Modern:
                angle = CalculateModernTargetRotation(initialAngle, aimVector);
                break;

            case C.AimStyle.Classic:
                angle = CalculateClassicTargetRotation(initialAngle, speed, direction);
                break;
        }

        return ClampAngle(angle);
    }

    /// <summary>
    ///     Stops rotating when the ship is knocked back by a bullet.
    /// </summary>
    private void HandleBulletKnockback(Vector2 v)
    {
        StopRotation();
    }

    /// <summary>
    ///     Calculates the target rotation based on the initialAngle using Modern aim.
    /// </summary>
    private static float CalculateModernTargetRotation(float initialAngle, Vector2 aimVector)
    {        
        float angle = ClampAngle(initialAngle);

        if (aimVector != Vector2.zero)
        {
            // Atan2 measures from +x, and subtracting 90 makes straight up 0. Stick (0,1) gives 0.
            // Stick (1,0) gives -90, clamped to 270. A zero stick keeps the current angle.
            angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg - 90f;
        }
        else
        {
            angle = initialAngle;
        }
        
        return ClampAngle(angle);
    }

    /// <summary>
    ///     Calculates the target rotation based on the initialAngle and speed parameters
    ///     using Classic Aim.
    /// </summary>
    private static float CalculateClassicTargetRotation(float initialAngle, float speed, float direction)
    {
        float angle = ClampAngle(initialAngle);
        // Turns by speed*direction degrees from the clamped start. For example, 350 + 6*1 = 356,
        // and 358 + 6 = 364 wraps to 4.
        angle = angle + speed*direction;

        return ClampAngle(angle);
    }

    /// <summary>
    ///     Called when a player has begun pushing left analog, using Classic Aim.
    /// </summary>
    private void RotateLeft()
    {
        ////We don't want to go all backwards if we're already accelerating left on a left
        if (rotating && rotationDir <= 0) return;

        // From rest this gives -1. Pressing left while turning right sums to 0, so under Classic
        // aim the next Update leaves the angle unchanged and stops.
        rotationDir += -1f;
        elapsed = 0f;
        rotating = true;
        rotationSpeed = 0f;

        targetRotation = maxRotationSpeed * rotationDir;
    }

    /// <summary>
    ///     Called when a player has begun pushing right analog, using Classic Aim.
    /// </summary>
    private void RotateRight()
    {
        ////We don't want to go all backwards if we're already accelerating right on a right
        if (rotating && rotationDir >= 0) return;

        // Mirrors RotateLeft: a right press while turning left cancels the direction to 0.
        rotationDir += 1f;
        elapsed = 0f;
        rotating = true;
        rotationSpeed = 0f;

        targetRotation = maxRotationSpeed * rotationDir;
    }

    /// <summary>
    ///     Called when the player has either stopped pushing the stick or when the angle
    ///     between the initial rotation and player ship's current rotation is empty.
    /// </summary>
    private void StopRotation()
    {
        rotationDir = 0f;
        rotating = false;
        elapsed = 0;
        rotationSpeed = 0;

    }
    
    /// <summary>
    ///     Update the rotation of the current ship based on the amount of time elapsed since last
    ///     update frame.
    /// </summary>
    /// <param name="initialAngle">
    ///     The ship's rotation angle when the player began pushing in a direction.
    /// </param> 
    /// <param name="targetAngle">
    ///     The rotation for the ship to reach.
    /// </param> 
    /// <param name="speed">
    ///     The ship's rotationSpeed variable.
    /// </param>
    /// <param name="direction">
    ///     The directio the player's pressing in
    /// </param>
    /// <param name="deltaTime">
    ///     The time that has elapsed since the last frame update.
    /// </param>
    /// <returns>
    ///     Returns a float of the new rotation of the ship.
    /// </returns>
    public static float UpdateRotation(float initialAngle, float targetAngle, float speed, float direction,
                                              C.AimStyle aimStyle, float deltaTime)
    {
        float rotation = initialAngle;

        switch (aimStyle)
        {
            case C.AimStyle.Modern:
                rotation = UpdateModernRotation(initialAngle, targetAngle, speed, deltaTime);
                break;
            
            case C.AimStyle.Classic:
                rotation = UpdateClassicRotation(initialAngle, direction, speed, deltaTime);
                break;
        }

        return rotation;
    }

    private static float UpdateModernRotation(float initialAngle, float targetAngle, float speed, float deltaTime)
    {
        float rotation = ClampAngle(initialAngle);
        ////Based on the differences between the difference between the target angle and initial angle, 
        ////we rotate the ship in the correct direction using which ever is less.
        if (rotation != targetAngle)
        {
            // Positive means turn by increasing the angle. From 350 to 10 gives 20, from 10 to 350
            // gives -20, and an exact half turn returns +180.
            float shortestAngle = CalcShortestRot(initialAngle, targetAngle);

            if (shortestAngle > 0f)
            {
                rotation = rotation + (speed*deltaTime);
                
                // Snaps onto the target instead of overshooting. For example, 89.95 plus a 0.1
                // step becomes 90 rather than 90.05.
                if (initialAngle < targetAngle && rotation > targetAngle)
                {
                    rotation = targetAngle;
                }
            }
            else if (shortestAngle < 0f)
            {
                rotation = rotation - (speed*deltaTime);
                
                if (initialAngle > targetAngle && rotation < targetAngle)
                {
                    rotation = targetAngle;
                }
            }
            else
            {
                targetAngle = initialAngle;
            }            
        }

        return ClampAngle(rotation);
    }

    private static float UpdateClassicRotation(float initialAngle, float dir, float speed, float deltaTime)
    {
        float rotation = initialAngle;
        if (dir != 0)
        {
            // Direction is negated, so dir 1 (right) lowers the angle, which is clockwise in Unity
            // 2D. At speed 6 and a 0.02 s frame that is -0.12 degrees.
            rotation = rotation + ((-dir)*(speed*deltaTime));
        }

        return ClampAngle(rotation);
    }

    /// <summary>
    ///     Clamps the Angle of a ship from 0-360 degrees.
    /// </summary>
    /// <param name="angle">
    ///     The angle to clamp.
    /// </param>
    private static float ClampAngle(float angle)
    {
        // Only one 360 wrap is applied, so input is expected within [-360, 720). -90 becomes 270
        // and 370 becomes 10, but -400 stays at -40.
        float clampedAngle = angle;

        if (clampedAngle < 0f)
        {
            clampedAngle = clampedAngle + 360f;
        }
        else if (clampedAngle >= 360f)
        {
            clampedAngle = clampedAngle - 360f;
        }

        return clampedAngle;
    }

    /// <summary>
    ///     Calculates the shortest distance between to angles.
    ///     http://forum.unity3d.com/threads/c-angle-between-2-points-with-consideration-of-360-limitation.150669/#post-1004266
    /// </summary>
    /// <returns>
    ///     Returns a float of the shortest distance.
    /// </returns>
    private static float CalcShortestRot(float from, float to)
    {
        // Negative inputs get one wrap, matching ClampAngle.
        if (from < 0f)
        {
            from += 360f;
        }

        if (to < 0f)
        {
            to += 360f;
        }

        // 0 and 360 are the same heading, so they count as no turn.
        if (from == to || (from == 0 && to == 360) || (from == 360 && to == 0))
        {
            return 0f;
        }

        float shortest = 360f - from + to;
        float longest = from - to;

        if (from < to)
        {
            if (to > 0)
            {
                shortest = to - from;
                longest = 360f - to + from;
            }
            else
            {
                shortest = 360f - (to - from);
                longest = to - from;
            }
        }
        
        // A tie goes to the positive direction.
        return shortest <= longest ? shortest : longest*-1f;
    }

    /// <summary>
    ///     Determines the direction of the shortest rotation between two angles.
    /// </summary>
    /// <returns>
    ///     Returns 
    ///         True if the direction is clockwise.
    ///         False if the direction is counter-clockwise.
    /// </returns>
    private bool CalcShortestRotDirection(float from, float to)
    {
        if ( CalcShortestRot(from, to) >= 0f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    ///     Makes sure the angularVelocity of the ship doesn't exceed the maxRotationSpeed value.
    /// </summary>
    private void ClampAngularVelocity()
    {
        if (Mathf.Abs(angularVelocity) > maxRotationSpeed)
        {
            if (angularVelocity > 0f)
            {
                angularVelocity = maxRotationSpeed;
            }
            else if (angularVelocity < 0f)
            {
                angularVelocity = -maxRotationSpeed;
            }
        }
    }

    /// <summary>
    /// Sets the body directly, without clamping or changing whether the ship is rotating.
    /// </summary>
    public void ForceRotation(float target)
    {
        targetRotation = target;
        rbody.rotation = targetRotation;
    }

    #region mutators

    public float RotationSpeed
    {
        get
        {
            return rotationSpeed;
        }
    }

    public float MaxRotationSpeed
    {
        get
        {
            return maxRotationSpeed;
        }
    }

    public float TargetRotation
    {
        get
        {
            return targetRotation;
        }
        set
        {
            targetRotation = value;
            
            // Only starts rotation; it never stops it or clamps the value. HandleModernAimChanged
            // stops rotation itself when the target already matches.
            if (targetRotation != rbody.rotation)
            {
                rotating = true;
            }
        }
    }

    #endregion //mutators
}
