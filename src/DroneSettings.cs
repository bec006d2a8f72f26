/*
 * Static tuning tables for drones, covering timings, movement speeds and offsets, life and shield,
 * rewards and attack values. Every array holds exactly five entries, so any index outside 0 to 4
 * throws IndexOutOfRangeException.
 */
using UnityEngine;


public static class DroneSettings
{

    [Header("Drone Settings")]
    public static float[] idleDuration = { 4, 4, 5, 5, 6 };
    public static float[] chargeDuration = { 3, 4, 7, 9, 12 };

    public static float[] idleXSpeed = { 1f, 1.1f, 1.2f, 1.3f, 1.4f };
    public static float[] idleYSpeed = { 0.5f, 0.6f, 0.6f, 0.65f, 0.7f };
    public static float[] aroundPlayerSpeed = { 50, 50, 60, 60, 70 };
    public static float[] idleXOffset = { 1.6f, 1.6f, 1.6f, 1.6f, 1.6f };
    public static float[] idleYOffset = { 1, 1, 1, 1, 1 };

    public static float[] maxZOffset = { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };
    public static float[] maxYOffset = { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };

    public static float[] baseZDistance = { 2f, 2.1f, 2.1f, 2.2f, 2.2f };
    public static float[] baseYDistance = { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };


    public static int[] maxLife = { 10, 14, 18, 22, 26 };
    /// <summary>
    /// Unlike maxLife, this table drops from 8 to 6 before rising.
    /// </summary>
    public static int[] maxShield = { 8, 6, 8, 10, 12 };

    public static int[] scoreRewards = { 100, 150, 230, 350, 550 };
    public static int[] clipRewards = { 2, 2, 3, 4, 4 };
    public static int[] healthRewards = { 0, 10, 30, 40, 60 };
    public static int[] attackValue = { 10, 15, 20, 25, 30 };

    /// <summary>
    /// The first entry is 0, so at index 0 this speed is zero.
    /// </summary>
    public static float[] attackAroundPlayerSpeed = { 0, 15, 10, 13, 15 };
    public static float[] attackYOffset = { 1, 1, 1, 1.1f, 1.1f };
    public static float[] attackYSpeed = { 3, 3, 2, 3, 3 };
    public static float[] attackZOffset = { 1, 1, 1, 1, 1 };
    public static float[] attackZSpeed = { 4, 4, 2, 3, 3 };








}
