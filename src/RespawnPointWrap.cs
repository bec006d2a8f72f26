/*
 * Pairs a respawn point type with its coordinates; isSet starts false and the constructor leaves
 * it unchanged.
 */
using UnityEngine;

public class RespawnPointWrap {
    public RespawnPointType respawnPoint;
    public Coordinates coordinates;
    public bool isSet = false;

    public RespawnPointWrap(RespawnPointType _respawnPoint, Coordinates _coordinates)
    {
        respawnPoint = _respawnPoint;
        coordinates = _coordinates;
    }

}
