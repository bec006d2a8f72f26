using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


/// <summary>
/// Sets the weapon's rotation from the gyroscope each frame. Every 0.3 s it picks a turn, walk or
/// idle animation from the yaw change.
/// </summary>
public class WeaponGyroAnim : MonoBehaviour {
    // y angle produced by the gyro rotation in the last frame
    private float appliedGyroYAngle;
    // this will be set by the user on pressing the recalibrate button 
    // rotation is done relative to this value
    private float calibrationYAngle;

    // this will hold the vlaue or rotation for remote on start
    // it is to be clear here that rotation of the rmote can be GyroAttitude ot CompasMagnetic rotation
    // for this app it is game object's rotation as it is being rotated by device's rotation quaternions
    // contains the initial rotation/ attitude
    private float initialYAngle;
    private GameManager gmInstance;

    private DroneGameManager drGmInstance;

    private HeadshotGameManager hsGmInstance;

    private float oldy;
    private float deltaY;
    private float Dir;

    public float       RotationThreshold = 10;
    private  string stateString = "is Still!";

    void Start()
    {
        
        // execute if gyro is available
        if (SystemInfo.supportsGyroscope) {
            // Managers are looked up only when a gyroscope exists. SwitchAnim checks them in the
            // order GameManager, Headshot, Drone.
            gmInstance = FindObjectOfType<GameManager>();
            drGmInstance = FindObjectOfType<DroneGameManager>();
            hsGmInstance = FindObjectOfType<HeadshotGameManager>();
            // Enable Gyro Reading
            Input.gyro.enabled = true;

            initialYAngle = transform.eulerAngles.y;
            // The gyro rotation is applied once here, so appliedGyroYAngle holds the current
            // raw yaw and the starting heading maps back to initialYAngle.
            ApplyGyroRotation();
            CalibrateYAngle();
            StartCoroutine(GyroscopeHandler());
        } else {
            // destroy the game object as device has no Gyroscope
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Uses the static playerManager of the first manager found, then returns. If no manager is
    /// found, no animation changes.
    /// </summary>
    void SwitchAnim(MovementState movementState)
    {
        if (gmInstance != null)
        {
            switch (movementState)
            {
                case MovementState.Idle:
                    GameManager.playerManager.CurrentWeapon.Idle();

                    break;
                case MovementState.Walking:
                    GameManager.playerManager.CurrentWeapon.Walk();

                    break;
                case MovementState.Turn_Left:
                    GameManager.playerManager.CurrentWeapon.TurnLeft();

                    break;
                case MovementState.Turn_Right:
                    GameManager.playerManager.CurrentWeapon.TurnRight();

                    break;
                default:
                    GameManager.playerManager.CurrentWeapon.Idle();

                    break;

            }
            return;
        }
        if (hsGmInstance != null)
        {
            switch (movementState)
            {
                case MovementState.Idle:
                    HeadshotGameManager.playerManager.CurrentWeapon.Idle();

                    break;
                case MovementState.Walking:
                    HeadshotGameManager.playerManager.CurrentWeapon.Walk();

                    break;
                case MovementState.Turn_Left:
                    HeadshotGameManager.playerManager.CurrentWeapon.TurnLeft();

                    break;
                case MovementState.Turn_Right:
                    HeadshotGameManager.playerManager.CurrentWeapon.TurnRight();

                    break;
                default:
                    HeadshotGameManager.playerManager.CurrentWeapon.Idle();

                    break;

            }
            return;
        }
        if (drGmInstance != null)
        {
            switch (movementState)
            {
                case MovementState.Idle:
                    DroneGameManager.playerManager.CurrentWeapon.Idle();

                    break;
                case MovementState.Walking:
                    DroneGameManager.playerManager.CurrentWeapon.Walk();

                    break;
                case MovementState.Turn_Left:
                    DroneGameManager.playerManager.CurrentWeapon.TurnLeft();

                    break;
                case MovementState.Turn_Right:
                    DroneGameManager.playerManager.CurrentWeapon.TurnRight();

                    break;
                default:
                    DroneGameManager.playerManager.CurrentWeapon.Idle();

                    break;

            }
            return;
        }
    }


    private void Update() {
        // Order matters: the attitude overwrites the rotation every frame, so the calibration turn
        // is applied once and never accumulates.
        ApplyGyroRotation();
        ApplyCalibration();
    }

    // this will set the calibration y angle to derrive the rotation
    public void CalibrateYAngle() {
        
        // Uses the raw gyro yaw, so the current heading maps back to initialYAngle. Example: raw
        // 120 and initial 30 give an offset of 90, and raw 120 shows as 30.
        calibrationYAngle = appliedGyroYAngle - initialYAngle; // Offsets the y angle in case it wasn't 0 at edit time.
    }

    private void ApplyGyroRotation() {
        // These three steps map the device attitude onto scene axes. Their order and the
        // Self/World spaces are significant.
        transform.rotation = Input.gyro.attitude;
        transform.Rotate(0f, 0f, 180f, Space.Self);
        transform.Rotate(90f, 180f, 0f, Space.World);
        
        // Saved before ApplyCalibration runs, so this is the uncalibrated yaw that CalibrateYAngle
        // needs.
        appliedGyroYAngle = transform.eulerAngles.y;
    }

    IEnumerator GyroscopeHandler()
    {
        
        // The coroutine resumes after Update, so it reads the calibrated yaw. A constant offset
        // leaves the deltas unchanged.
        oldy = transform.eulerAngles.y;
        while (true)
        {
           
            
                // If the yaw matches exactly, the sample is skipped and the last animation keeps
                // playing.
                if (oldy != transform.eulerAngles.y)
                {
                    string direction = string.Empty;
                    float clampValue = 0;
                    // shift the old angle by 360 degrees when the rotation wraps around 0/360
                    if (oldy > 270)
                    {
                        // Example: oldy 350 and new 10 give 10 - (350 - 360) = 20, a right turn.
                        if (transform.eulerAngles.y < 90)
                        {
                            clampValue = -360;
                        }
                        
                    }
                    else if (oldy < 90)
                    {
                        if (transform.eulerAngles.y > 270)
                        {
                            // Example: oldy 10 and new 350 give 350 - (10 + 360) = -20, a left
                            // turn.
                            clampValue = 360;
                        }
                    }
                    
                    
                    deltaY = transform.eulerAngles.y - (oldy +clampValue);
                    
                    
                    // A turn needs more than RotationThreshold degrees between samples. Smaller
                    // changes fall back to walk or idle from WalkDetection.walk.
                    if (Mathf.Abs(deltaY) > RotationThreshold) {
                        Dir = Mathf.Sign(deltaY);

                        
                        // oldy is reset in both branches, so each delta covers only one sampling
                        // interval.
                        oldy = transform.eulerAngles.y;
                        if (Dir > 0.0f) {
                            SwitchAnim(MovementState.Turn_Right);
                            direction = "Right";
                        }
                        else {
                            SwitchAnim(MovementState.Turn_Left);
                            direction = "Left";
                        }
                        
                        stateString = "is Turning " + direction;
                        yield return null;
                    } else {
                        direction = string.Empty;
                        Dir = 0.0f;
                        if (!WalkDetection.walk) {
                            SwitchAnim(MovementState.Idle);
                            stateString = "Is Still!";
                        } else {
                            SwitchAnim(MovementState.Walking);
                            stateString = "Is Walking!";
                        }
                        oldy = transform.eulerAngles.y;
                        yield return null;
                    }
                }
            
            // lets keep this area chill by calculating deltas only every 0.3 seconds
            yield return new WaitForSeconds(0.3f);
            
        }
    }

    // apply any calibration as neccesary
    void ApplyCalibration() {
        // Turns about world y, so only the heading changes, after the gyro attitude has been set.
        transform.Rotate(0f, -calibrationYAngle, 0f, Space.World); // Rotates y angle back however much it deviated when calibrationYAngle was saved.
    }

    

}
