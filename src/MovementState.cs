/// <summary>
/// How the phone holding the weapon moves, as WeaponGyroAnim reads it from the compass and
/// WalkDetection: still, walking, or turning left or right.
/// </summary>
public enum MovementState
{
    Idle,
    Walking,
    Turn_Left,
    Turn_Right
}
