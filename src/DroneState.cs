/// <summary>
/// What a drone is doing. DroneAIManager sends it to the drone's Animator as the int "DroneState",
/// so the order is the order of the animator's states: inactive (the value a new drone starts
/// with), scanning the player, idling, charging, attacking, hit, dead.
/// </summary>
public enum DroneState
{
    InActive,
    Scan,
    Idle,
    Charge,
    Attack,
    Hit,
    Death
}
