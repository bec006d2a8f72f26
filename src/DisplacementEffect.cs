/*
 * Image effect that passes the rendered image through a material each frame. Before the blit it
 * supplies a displacement texture, per-axis multipliers, a clamped scale and a new random value.
 */
using UnityEngine;

public class DisplacementEffect : MonoBehaviour
{
    public Material material;
    public Texture2D DisplacementTexture;
    [Range(0f, 0.025f)]
    public float displacementScale;
    [Range(0, 100f)]
    public float displacementX;
    [Range(0, 100f)]
    public float displacementY;

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if (!Application.isPlaying)
        { //add this if statement to display the effect in the editor
            Graphics.Blit(src, dst, material);
        }
        material.SetTexture("_DisplTex", DisplacementTexture);
        // A new random value is sent on every render, so the material receives a different _Rand
        // each frame.
        material.SetFloat("_Rand", Random.Range(0f, 100f));
        material.SetFloat("_X_Mult", displacementX);
        material.SetFloat("_Y_Mult", displacementY);
        // The clamp repeats the inspector Range, because code can still assign values outside it.
        material.SetFloat("_DisplScale", Mathf.Clamp(displacementScale,0f,0.025f));
        
        Graphics.Blit(src, dst, material);
    }
}
