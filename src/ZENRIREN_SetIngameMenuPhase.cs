using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the global shader phase can be set from the inspector without playing.
/// </summary>
[ExecuteInEditMode()]
public class ZENRIREN_SetIngameMenuPhase : MonoBehaviour
{
		[Range(0, 1)]
		public float value = 0;

		// Update is called once per frame
		void Update ()
		{
				Shader.SetGlobalFloat ("_GameMenuButtonPhase", value);		
		}
}
