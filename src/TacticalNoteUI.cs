/*
 * A page whose continue action calls ShowPage with SignUpPage.
 */
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TacticalNoteUI : Page
{

    // Use this for initialization
    void Start()
    {

    }

    public void OnContinuePressed()
    {
        ShowPage("SignUpPage");
    }

    void Update()
    {

    }
}
