/*
 * Creates, shows and hides popups as children of the panel found by the popup-panel tag. Show
 * picks a prefab by name from the vertical or horizontal set according to screen orientation. It
 * instantiates that prefab once per tag, stacks it above the parent panel by priority, and
 * forwards the parameters. Hide waits for the popup's hide tween before destroying it. Live popups
 * are cached by object name, and the cache is rebuilt whenever it is marked dirty, as after each
 * scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIPopupHandler : MonoBehaviour {
	[SerializeField] private GameObject[] m_VerticalPopupPrefabs;
	[SerializeField] private GameObject[] m_HorizontalPopupPrefabs;

	private Dictionary<string, GameObject> m_VerticalPopupPrefabDictionary;
	private Dictionary<string, GameObject> m_HorizontalPopupPrefabDictionary;

	/// <summary>
	/// Built lazily on first use. When two prefabs share a name, the first one in the array is
	/// kept.
	/// </summary>
	private Dictionary<string, GameObject> verticalPopupPrefabDictionary {
		get {
			if(m_VerticalPopupPrefabDictionary == null) {
				m_VerticalPopupPrefabDictionary = new Dictionary<string, GameObject>();
				foreach(var popupPrefab in m_VerticalPopupPrefabs) {
					if(!m_VerticalPopupPrefabDictionary.ContainsKey(popupPrefab.name)) {
						m_VerticalPopupPrefabDictionary.Add(popupPrefab.name, popupPrefab);
					}
				}
			}
			return m_VerticalPopupPrefabDictionary;
		}
	}

	private Dictionary<string, GameObject> horizontalPopupPrefabDictionary {
		get {
			if(m_HorizontalPopupPrefabDictionary == null) {
				m_HorizontalPopupPrefabDictionary = new Dictionary<string, GameObject>();
				foreach(var popupPrefab in m_HorizontalPopupPrefabs) {
					if(!m_HorizontalPopupPrefabDictionary.ContainsKey(popupPrefab.name)) {
						m_HorizontalPopupPrefabDictionary.Add(popupPrefab.name, popupPrefab);
					}
				}
			}
			return m_HorizontalPopupPrefabDictionary;
		}
	}

	/// <summary>
	/// Starts true so the first access scans the panel for popups already placed in the scene.
	/// </summary>
	private bool m_IsPopupDictionaryDirty = true;

	private GameObject m_PopupPanelObj;

	private GameObject popupPanelObj {
		get {
			// The tag lookup is repeated whenever the cached object is gone, such as after its
			// scene unloads, and it then forces a rebuild of the popup cache.
			if(m_PopupPanelObj == null) {
				m_PopupPanelObj = GameObject.FindGameObjectWithTag(Global.uiPopupPanelTag);
				m_IsPopupDictionaryDirty = true;
			}
			return m_PopupPanelObj;
		}
	}

	private int popupPanelDepth {
		get {
			return popupPanelObj.GetComponent<UIPanel>().depth;
		}
	}

	private Dictionary<string, UIPopup> m_PupupDictionary = new Dictionary<string, UIPopup>();

	private Dictionary<string, UIPopup> popupDictionary {
		get {

			if(m_IsPopupDictionaryDirty) {
				// Clearing the cached panel makes the rebuild search by tag again instead of
				// reusing a panel from an earlier scene. Inactive children are included so hidden
				// popups are found too.
				m_PopupPanelObj = null;
				m_PupupDictionary.Clear();
				var popups = popupPanelObj.GetComponentsInChildren<UIPopup>(true);
				foreach(var popup in popups) {
					if(!m_PupupDictionary.ContainsKey(popup.gameObject.name)) {
						
                        m_PupupDictionary.Add(popup.name, popup);
					} else {
						Debug.LogWarning("UIPopupHandler: pages with the same name found - " + popup.name);
					}
				}
				// Reset last, because re-finding the panel above sets the flag back to true.
				m_IsPopupDictionaryDirty = false;
			}
			return m_PupupDictionary;
		}
	}

	private UIPopup current {
		get {

			UIPopup current = null;

			// Picks the active child with the highest panel depth, with a later child winning
			// ties, though the first child is taken even when inactive. With children of depth 10
			// (active), 12 (inactive) and 11 (active) in that order, the result is the depth-11
			// child.
			for(int i = 0; i < popupPanelObj.transform.childCount; i++) {

				if(current == null || 
				   popupPanelObj.transform.GetChild(i).gameObject.activeInHierarchy &&
				   popupPanelObj.transform.GetChild(i).GetComponent<UIPanel>().depth >= current.GetComponent<UIPanel>().depth) {

					current = popupPanelObj.transform.GetChild(i).GetComponent<UIPopup>();
				}
			}
            Debug.Log("current: " + (current == null ? "null" : current.gameObject.name));
			return current;
		}
	}


	private void Awake() {
		// Marks the cache stale on each scene load so the next access reads the new scene's panel.
		SceneManager.sceneLoaded += (sceneName, sceneMode) => {
			m_IsPopupDictionaryDirty = true;
		};
	}

	public virtual void Show(string popupTag, string popupPrefabName, int priority, params object[] parameters) {
		if(!verticalPopupPrefabDictionary.ContainsKey(popupPrefabName) && !horizontalPopupPrefabDictionary.ContainsKey(popupPrefabName)) {
			Debug.LogError("UI Popup handler: wrong popup prefab name: " + popupPrefabName);
			return;
		}

		//add popup if no same popup in dictionary
		if(!popupDictionary.ContainsKey(popupTag)) {
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                Debug.Log("portrait popup");
                var popupObj = NGUITools.AddChild(popupPanelObj, verticalPopupPrefabDictionary[popupPrefabName]);
                // Priority is an offset over the parent panel's depth: with depth 100 and priority
                // 5, the popup draws at 105.
                popupObj.GetComponent<UIPanel>().depth = popupPanelDepth + priority;
                popupObj.GetComponent<RectTransform>().localScale = Vector3.one;
                // Naming the instance after the tag keeps its key the same when the cache is later
                // rebuilt from object names.
                popupObj.name = popupTag;
                popupDictionary.Add(popupObj.name, popupObj.GetComponent<UIPopup>());

                IZSingleton<SoundManager>.Instance.PopupOpen();
            }
            else
            {
                Debug.Log("landscape popup");
                var popupObj = NGUITools.AddChild(popupPanelObj, horizontalPopupPrefabDictionary[popupPrefabName]);
                popupObj.GetComponent<UIPanel>().depth = popupPanelDepth + priority;
                popupObj.GetComponent<RectTransform>().localScale = Vector3.one;
                popupObj.name = popupTag;
                popupDictionary.Add(popupObj.name, popupObj.GetComponent<UIPopup>());
                IZSingleton<SoundManager>.Instance.PopupOpen();
            }
        }

		// This runs on every call, so showing an existing tag again reuses the instance and only
		// passes new parameters.
		popupDictionary[popupTag].Show(parameters);
	}

	public virtual void Hide(string popupTag) {
        if (popupDictionary.ContainsKey(popupTag)) {
			var popup = popupDictionary[popupTag];
			System.Action<WidgetControl> onHideHandler = null;
			// The handler removes itself from OnHide before destroying the popup. It drops the
			// cache entry only if the tag still maps to this same instance, leaving any other
			// popup registered under that tag in place.
			onHideHandler = (WidgetControl w) => {
                popup.tweenedControl.OnHide -= onHideHandler;
				Destroy(popup.gameObject);
				UIPopup registered;
				if(popupDictionary.TryGetValue(popupTag, out registered) && registered == popup) {
					popupDictionary.Remove(popupTag);
				}
			};
			popupDictionary[popupTag].tweenedControl.OnHide += onHideHandler;
			popupDictionary[popupTag].Hide();
		}
	}
}
