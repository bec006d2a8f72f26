/*
 * Shows and hides popups under a tagged panel object, building them from one of two prefab lists
 * chosen by screen orientation. Prefabs are indexed by name, and the popups already on the panel
 * are indexed by object name in a cached dictionary that is rebuilt when marked dirty. Show adds a
 * popup and opens it only if no other popup is showing; otherwise it stores its parameters and
 * deactivates it. When a hidden popup reports that it has finished hiding, it is destroyed and the
 * first remaining popup with stored parameters is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VXPopupHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_VerticalPopupPrefabs;

    [SerializeField]
    private GameObject[] m_HorizontalPopupPrefabs;
    private Dictionary<string, GameObject> _v_VerticalPopupPrefabDictionary;
    private Dictionary<string, GameObject> _v_HorizontalPopupPrefabDictionary;

    private GameObject m_PopupPanelObj;

    #region cache variable
    private bool m_IsPopupDictionaryDirty = true;

    private Dictionary<string, popupBehaviour> m_PupupDictionary = new Dictionary<string, popupBehaviour>();
    #endregion cache variable

    #region setter/getter
    private Dictionary<string, GameObject> verticalPopupPrefabDictionary
    {
        get
        {
            // Built lazily on first use and never rebuilt. If several prefabs share a name, the
            // first one in the array is kept.
            if (_v_VerticalPopupPrefabDictionary == null)
            {
                _v_VerticalPopupPrefabDictionary = new Dictionary<string, GameObject>();
                foreach (GameObject item in m_VerticalPopupPrefabs)
                {
                    if (!_v_VerticalPopupPrefabDictionary.ContainsKey(item.name))
                    {
                        _v_VerticalPopupPrefabDictionary.Add(item.name, item);
                    }
                }
            }

            return _v_VerticalPopupPrefabDictionary;
        }
    }

    private Dictionary<string, GameObject> horizontalPopupPrefabDictionary
    {
        get
        {
            if (_v_HorizontalPopupPrefabDictionary == null)
            {
                _v_HorizontalPopupPrefabDictionary = new Dictionary<string, GameObject>();
                foreach (GameObject item in m_HorizontalPopupPrefabs)
                {
                    if (!_v_HorizontalPopupPrefabDictionary.ContainsKey(item.name))
                    {
                        _v_HorizontalPopupPrefabDictionary.Add(item.name, item);
                    }
                }
            }

            return _v_HorizontalPopupPrefabDictionary;
        }
    }

    private GameObject popupPanelObj
    {
        get
        {
            // Finding the panel again means the cached popup index may describe an older panel, so
            // it is marked dirty.
            if (m_PopupPanelObj == null)
            {
                m_PopupPanelObj = GameObject.FindGameObjectWithTag(Global.uiPopupPanelTag);
                m_IsPopupDictionaryDirty = true;
            }

            return m_PopupPanelObj;
        }
    }
    private int popupPanelDepth
    {
        get
        {
            return 100; // to distinguish from page depth
        }
    }

    private Dictionary<string, popupBehaviour> popupDictionary              //UI dictionary
    {
        get
        {
            if (m_IsPopupDictionaryDirty)
            {
                // Clearing the reference makes popupPanelObj search by tag again. That search sets
                // the dirty flag back to true, so the flag must be cleared at the end of this
                // block and not before.
                m_PopupPanelObj = null;

                m_PupupDictionary.Clear();
                popupBehaviour[] pageList = popupPanelObj.GetComponentsInChildren<popupBehaviour>(true);
                foreach (popupBehaviour page in pageList)
                {
                    // When popups share a name, the first one found keeps the entry and later ones
                    // only produce a warning. Tags passed to Show and Hide are matched against
                    // these names.
                    if (!m_PupupDictionary.ContainsKey(page.gameObject.name))
                    {
                        m_PupupDictionary.Add(page.name, page);
                    }
                    else
                    {
                        Debug.LogWarning("UIPopupHandler: pages with the same name found - " + page.name);
                    }
                }
                m_IsPopupDictionaryDirty = false;
            }

            return m_PupupDictionary;
        }
    }

    // if multiple pages are active, return the one with highest depth
    // if active popups have the same depth, return the first one found
    private popupBehaviour current
    {
        get
        {
            // The first child is taken whether or not it is active. After that, a later child
            // replaces it if it is active and its depth is at least the current depth, so among
            // equal depths the later child wins.
            popupBehaviour current = null;

            for (int i = 0; i < popupPanelObj.transform.childCount; i++)
            {
                if (current == null || (popupPanelObj.transform.GetChild(i).gameObject.activeInHierarchy && popupPanelObj.transform.GetChild(i).GetComponent<popupBehaviour>().depth >= current.GetComponent<popupBehaviour>().depth))
                {
                    current = popupPanelObj.transform.GetChild(i).GetComponent<popupBehaviour>();
                }
            }

            Debug.Log("current: " + (current == null ? "null" : current.gameObject.name));

            return current;
        }
    }
    #endregion setter/getter

    #region private functions
    private void Awake()
    {
        // A new scene can replace the panel and its popups, so the index is rebuilt on its next
        // use.
        SceneManager.sceneLoaded += delegate (Scene sceneName, LoadSceneMode sceneMode)
        {
            m_IsPopupDictionaryDirty = true;
        };
    }

    private GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
        if (gameObject != null && parent != null)
        {
            Transform transform = gameObject.transform;
            // Assigning the parent keeps the world position, so the local position and rotation
            // are reset afterwards to place the instance at the parent's origin.
            transform.parent = parent.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
        return gameObject;
    }
    #endregion private functions

    #region public functions

    public virtual void Show(string popupTag, string popupPrefabName, int priority, params object[] parameters)
    {
        // The name only has to exist in one of the two lists, but the orientation branch below
        // reads the list for the current orientation.
        if (!verticalPopupPrefabDictionary.ContainsKey(popupPrefabName) && !horizontalPopupPrefabDictionary.ContainsKey(popupPrefabName))
        {
            Debug.LogError("UI Popup handler: wrong popup prefab name: " + popupPrefabName);
            return;
        }
        

        // A tag that is already present does nothing, so showing the same tag twice creates no
        // duplicate.
        if (!popupDictionary.ContainsKey(popupTag))
        {
            Debug.Log("popup is " + Screen.orientation);
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                Debug.Log("portrait popup");
                GameObject gameObject = AddChild(popupPanelObj, verticalPopupPrefabDictionary[popupPrefabName]);
                // Depth is 100 plus priority. For example, priority 5 gives depth 105 and moves
                // the popup to a local z of -0.105, so higher priorities sit closer to the camera.
                gameObject.GetComponent<popupBehaviour>().depth = popupPanelDepth + priority;
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                gameObject.transform.localPosition -= (Vector3.forward * (popupPanelDepth + priority)) * 0.001f;
                // The object is renamed to the tag, which keeps it findable when the index is
                // rebuilt from child names.
                gameObject.name = popupTag;
                popupDictionary.Add(gameObject.name, gameObject.GetComponent<popupBehaviour>());
                IZSingleton<SoundManager>.Instance.PopupOpen();
            }
            else
            {
                Debug.Log("landscape popup");
                GameObject gameObject = AddChild(popupPanelObj, horizontalPopupPrefabDictionary[popupPrefabName]);
                gameObject.GetComponent<popupBehaviour>().depth = popupPanelDepth + priority;
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                gameObject.transform.localPosition -= (Vector3.forward * (popupPanelDepth + priority)) * 0.001f;
                gameObject.name = popupTag;
                popupDictionary.Add(gameObject.name, gameObject.GetComponent<popupBehaviour>());
                IZSingleton<SoundManager>.Instance.PopupOpen();
            }

            // The new popup is already in the dictionary, so it is skipped by key when looking for
            // another popup whose show flag is set.
            bool isFoundActive = false;
            foreach (var popup in popupDictionary) {
                if (popup.Key != popupTag && popup.Value.show) {
                    isFoundActive = true;
                    break;
                }
            }
            if (!isFoundActive) {
                popupDictionary[popupTag].Show(parameters);
            } else {
                // The stored parameters let the hide handler open this popup later, after the
                // popup currently showing has been closed.
                popupDictionary[popupTag].StashParameters(parameters);
                popupDictionary[popupTag].gameObject.SetActive(false);
            }


        }
    }

    public virtual void Hide(string popupTag)
    {
        if (popupDictionary.ContainsKey(popupTag))
        {
            // The handler is set to null first so the lambda can refer to itself and unsubscribe
            // when it runs. That way it fires only once for this popup.
            Action<string> onHideHandler = null;
            onHideHandler = delegate (string w)
            {
                popupDictionary[w].OnHide -= onHideHandler;
                // The tag is removed only after HidePopup raises OnHide, not when Hide is called.
                // Until then, a second Show with the same tag is ignored.
                UnityEngine.Object.Destroy(popupDictionary[w].gameObject);
                popupDictionary.Remove(w);

                Debug.Log("Dictionary is long"+ popupDictionary.Values.Count);
                if (popupDictionary.Count > 0) {
                    // Only one stashed popup is shown, the first one in dictionary enumeration
                    // order. Any others wait for later Hide calls.
                    foreach (var popup in popupDictionary) {
                        if (popup.Value.parametersStash != null) {
                            popup.Value.Show(popup.Value.parametersStash);
                            break;
                        }
                    }
                }
            };
            popupDictionary[popupTag].OnHide += onHideHandler;
            popupDictionary[popupTag].HidePopup();
            IZSingleton<SoundManager>.Instance.PopupClose();
        }
    }
    #endregion public functions

    #region MonoBehaviour methods
    // Use this for initialization
    private void Start()
	{
    }
    // Update is called once per frame
	private void Update()
	{
    }
    #endregion MonoBehaviour methods
}
