using UnityEngine;

/// <summary>
/// Counts steps from two low-pass filters on acceleration magnitude. walk is static, so with
/// several instances the last one to evaluate wins.
/// </summary>
public class WalkDetection : MonoBehaviour
{
    // this boolean will check if player is walking or not
    public static bool walk = false;
    // this int will keep track how many steps player has taken
    public int steps;

    // HP = high threshold > this value will increase the step count
    // LP = low threshold > it is the value while player will be idle
    public float curAcc, loLim = 0.005f, hiLim = 0.1f, fHigh = 10.0f, fLow = 0.1f;
    private float avgAcc;

    // boolean to check if the acceleration is in the high state
    bool stateH;


    public int wait_time = 30; // this is the duration of an animation
    private int counter = 30; // this variable will keep track of how many frames has been passed
    private int old_steps; // this will hold the old value of walked steps this varible will be compared to the new steps

    void Awake()
    {
        // Seeded from the current magnitude so the slow baseline starts at rest and the first
        // samples don't read as a peak.
        avgAcc = Input.acceleration.magnitude;
        old_steps = steps;
    }

    void Update()
    {
        // With counter at 30, thirty frames return early and the 31st evaluates, so walk reports
        // any step in that window.
        if (counter > 0) // till the time animation plays it will be equal to Idle position
        {
            counter--;
            return;
        }
        else
        {
            counter = wait_time;
        }

        // checks is steps has been changed or not
        if (steps != old_steps)
            walk = true;
        else
            walk = false;

        // update the old_steps 
        old_steps = steps;
    }

    /// <summary>
    /// Here deltaTime is the fixed step. At 0.02 s, curAcc moves 20% toward each sample and avgAcc
    /// only 0.2%.
    /// </summary>
    void FixedUpdate()
    {
        // Lowpass (cur filters the avg from the magnitude of the acceleration on device )
        curAcc = Mathf.Lerp(curAcc, Input.acceleration.magnitude, Time.deltaTime * fHigh);
        // here avg lowpass acceleration is updated
        avgAcc = Mathf.Lerp(avgAcc, Input.acceleration.magnitude, Time.deltaTime * fLow);
        //  difference of current and average is calculated 
        float acc = curAcc - avgAcc;
        // Hysteresis: a peak above hiLim counts once, and acc must drop below loLim before another
        // step can count.
        if (!stateH) // if not in the high state, a peak counts as a step
        {
            if (acc > hiLim)
            {
                stateH = true;
                steps++;
            }
        }
        else if (acc < loLim)  // back below the low threshold
        {
            stateH = false;
        }
    }
}
