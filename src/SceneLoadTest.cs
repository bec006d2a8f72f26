using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Debug button that replaces the current scene with the camera preview scene.
    /// </summary>
    private void OnGUI()
    {
        if (GUI.Button(new Rect(10, 200, 100, 100), "Change scene"))
        {
            string SceneYouWanttoLoad = "AndroidCameraPreview";
            Debug.Log("scene2 loading: " + SceneYouWanttoLoad);
            // Single mode unloads every loaded scene; objects marked DontDestroyOnLoad survive.
            SceneManager.LoadScene(SceneYouWanttoLoad, LoadSceneMode.Single); //Change scene from scene 1 To scene 2
        }
    }
}
