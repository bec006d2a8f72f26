/*
 * Makes a UI element wobble when the device is shaken. Each frame, the absolute accelerometer x
 * and y readings are low-pass filtered, and a jump above the filtered value that passes the
 * threshold counts as a shake. A shake sets a target amplitude proportional to the jump. The
 * element's local position then oscillates around its resting position with an amplitude eased
 * toward that target, and after decayTime seconds with no new shake the target drops to zero. For
 * the first two seconds only the filters are fed, and the resting position is read again after one
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpringUI : MonoBehaviour {

    public GUIStyle style;

    private float accelerometerUpdateInterval = 1.0f / 60.0f;
    private float lowPassKernelWidthInSeconds = 1.0f;
    public float shakeDetectionThresholdY = 1.5f;
    public float shakeDetectionThresholdX = 1.5f;
    public float AmplitudeSize;
    public float period = 2.0f;
    public float decayTime = 0.5f;
    public float maxAmplitudeSize=15.0f;
    public float smoothTime;

    // Debug
    public bool isShakingDebug = false;

    private float lowPassFilterFactor;
    private float lowPassValueY;
    private float lowPassValueX;
    private Vector3 acceleration;
    private float deltaAccelerationY;
    private float deltaAccelerationX;
    private float originalYValue;
    private float yVelocity = 0.0F;
    private float originalXValue;
    private float xVelocity = 0.0F;
    private float oscillationAmplitudeY;
    private float targetAmplitudeY;
    private float currDecayY;
    private float oscillationAmplitudeX;
    private float targetAmplitudeX;
    private float currDecayX;
    private float startMovingTime;

	// Use this for initialization
	void Start () {
        // With the defaults, (1/60) / 1 is about 0.0167, so each filter call moves the filtered
        // value about 1.7% toward the current reading.
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        
        // Squared once here, so the deltas are compared with the squared value; the default 1.5
        // becomes 2.25.
        shakeDetectionThresholdY *= shakeDetectionThresholdY;
        shakeDetectionThresholdX *= shakeDetectionThresholdX;

        lowPassValueY = Input.acceleration.y;
        lowPassValueX = Input.acceleration.x;
        
        originalYValue = transform.localPosition.y;
        originalXValue = transform.localPosition.x;

        startMovingTime = Time.time;

        StartCoroutine(getStartingPositionsUI());
    }

    IEnumerator getStartingPositionsUI()
    {
        yield return new WaitForSeconds(1.0f);

        // Make sure we get the right resting position, after start up animations are finished 
        originalYValue = transform.localPosition.y;
        originalXValue = transform.localPosition.x;
    }

    /// <summary>
    /// Each call also advances the filter, so calling it more than once per frame changes how fast
    /// the filter follows the reading.
    /// </summary>
    public bool IsShakingY()
    {
        float currAcceleration = Mathf.Abs(Input.acceleration.y);

        lowPassValueY = Mathf.Lerp(lowPassValueY, currAcceleration, lowPassFilterFactor);
        // For example, a filtered value of 1.0 and a reading of 3.5 first move the filter to about
        // 1.042, giving a delta of about 2.458, which meets 2.25.
        deltaAccelerationY = currAcceleration - lowPassValueY;

        return deltaAccelerationY >= shakeDetectionThresholdY;
    }

    public bool IsShakingX()
    {
        float currAcceleration = Mathf.Abs(Input.acceleration.x);
        
        lowPassValueX = Mathf.Lerp(lowPassValueX, currAcceleration, lowPassFilterFactor);
        deltaAccelerationX = currAcceleration - lowPassValueX;
        
        return deltaAccelerationX >= shakeDetectionThresholdX;
    }

    // Update is called once per frame
    void Update () {
        // Only control springs, after starting up animations has completed
        if (Time.time - startMovingTime > 2.0f)
        {
            // With period 2, one full cycle takes 2 s. Both axes use the same phase, so the
            // element moves along a single straight line.
            float time = 2.0f * Mathf.PI * Time.time / period;

            oscillationAmplitudeY = Mathf.SmoothDamp(oscillationAmplitudeY, targetAmplitudeY, ref yVelocity, smoothTime);
            oscillationAmplitudeX = Mathf.SmoothDamp(oscillationAmplitudeX, targetAmplitudeX, ref xVelocity, smoothTime);

            // The position is rebuilt from the resting values each frame, so the offsets do not
            // build up.
            Vector3 pos = new Vector3(originalXValue, originalYValue, transform.localPosition.z);
            pos.y += Mathf.Sin(time) * oscillationAmplitudeY;
            pos.x += Mathf.Sin(time) * oscillationAmplitudeX;

            transform.localPosition = pos;
       
            // Counts down the time left since the last shake; when it reaches zero, the target
            // amplitude falls to zero and SmoothDamp eases the wobble out.
            if (currDecayY > 0)
            {
                currDecayY -= Time.deltaTime;
                if (currDecayY <= 0)
                {
                    currDecayY = 0;
                    targetAmplitudeY = 0;
                }
            }

            if (currDecayX > 0)
            {
                currDecayX -= Time.deltaTime;
                if (currDecayX <= 0)
                {
                    currDecayX = 0;
                    targetAmplitudeX = 0;
                }
            }

            if (IsShakingY())
            {
                // For example, a delta of 2.458 with AmplitudeSize 4 gives about 9.8, which is
                // under the 15 cap.
                targetAmplitudeY = Mathf.Clamp(deltaAccelerationY * AmplitudeSize, 0, maxAmplitudeSize);
                currDecayY = decayTime;
                isShakingDebug = false;
            }

            if (IsShakingX())
            {
                // The x axis uses an extra 1.8 factor; the same delta of 2.458 and size 4 give
                // about 17.7, which is clamped to 15.
                targetAmplitudeX = Mathf.Clamp( deltaAccelerationX * AmplitudeSize*1.8f, 0, maxAmplitudeSize);
                currDecayX = decayTime;
                isShakingDebug = false;
            }
        }
        else
        {
            // During start-up the filters keep tracking the readings, so the first checks after
            // two seconds compare against a settled value.
            IsShakingX();
            IsShakingY();
        }
    }
}
