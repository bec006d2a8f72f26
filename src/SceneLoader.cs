/*
 * On Awake, either sets up a lock object and loads the Debug scene, or, when a lock already
 * exists, shows or hides the debug panel according to the lock's flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DrasaNia;

public class SceneLoader : MonoBehaviour
{
    public SceneLoadLock sceneLockPrefab;

    public void Awake()
    {
        var sceneLock = FindObjectOfType<SceneLoadLock>();
        if(sceneLock == null)
        {
            Console.Log(ConsoleMessageType.Game, "No scene lock found... loading debugging screen.");
            sceneLock = Instantiate(sceneLockPrefab);
            // The lock must survive the scene load. Otherwise the next scene's SceneLoader would
            // find no lock and load Debug again.
            DontDestroyOnLoad(sceneLock.gameObject);

            SceneManager.LoadScene("Debug");
        }
        else
        {
            // This branch runs only once a lock exists, which is after the first pass through the
            // other branch.
            Managers.GUIManager.debugPanel.SetActive(sceneLock.EnableDebug);
        }
    }
}
