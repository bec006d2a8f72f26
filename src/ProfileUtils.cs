/*
 * A ScriptableObject with empty Start and Update methods that holds no data.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Database;
using Firebase.Auth;

public class ProfileUtils : ScriptableObject
{
    void Start()
    {
    }

    void Update()
    {

    }
}
