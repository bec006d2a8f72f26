/*
 * A MonoBehaviour with no fields or methods, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIHUDHandler : MonoBehaviour {

}
