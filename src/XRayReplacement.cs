using UnityEngine;

[ExecuteInEditMode]
public class XRayReplacement : MonoBehaviour {

    // references shader 
    public Shader XRayShader;

    // Changes the shader of the camera
    void OnEnable() {
        // Also runs in edit mode. Objects whose shaders lack an "XRay" tag aren't rendered.
        GetComponent<Camera>().SetReplacementShader(XRayShader, "XRay");
    }
}
