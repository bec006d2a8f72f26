/*
 * Holds five public fields for a game's start, stop, duration, level and score, with no logic.
 */
using UnityEngine;

public class droneGameStats {

    public long startTime;
    public long stopTime;
    public long gameDuration;
    public int levelReached;
    public int score;

}
