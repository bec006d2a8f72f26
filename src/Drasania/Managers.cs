namespace DrasaNia
{
  using Gamelogic;     
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary> 
  /// A singleton instance of <see cref="Managers"/>. Contains managers as sub-components. 
  /// </summary>
  public class Managers : Singleton<Managers>
  {
    //There is no point in having modularized code if the references between components are \
    //hardcoded. Again, we follow the route of separating the code into managers.
    [Header("Managers")]
    public AudioManager audioManager;   //Handles all sound related operations
    public Game game;                   //Handles logic of currently active game
    public GameManager gameManager;     //Handles all logic for the Game scene
    public GUIManager guiManager;       //Handles all logic for the User Interface
    public WWWManager wwwManager;       //Handles all communication with server
    public TutorialManager tutorialManager;
    public PubnubManager pubnubManager;
    ICache<string, List<FeatureData>> geometryCache;
    ICache<string, TerritoryData> territoryCache;

    bool isInitialized;

    [Header("Cache Setup")]
    public int geometryMemoryCapacity = 10;
    public int geometryHardwareCapacity = 20;
    public int territoryMemoryCapacity = 500;

    #region Properties

    /// Provides access to <see cref="GameManager"/>
    public static GameManager GameManager { get { return Instance.gameManager; } }

    /// Provides access to <see cref="GUIManager"/>
    public static GUIManager GUIManager { get { return Instance.guiManager; } }

    /// Provides access to <see cref="AudioManager"/>
    public static AudioManager AudioManager { get { return Instance.audioManager; } }

    /// <summary>
    /// Provides access to <see cref="WWWManager"/>
    /// </summary>
    public static WWWManager WWWManager { get { return Instance.wwwManager; } }

    /// <summary>
    /// Provides access to <see cref="Game"/>
    /// </summary>
    public static Game Game { get { return Instance.game; } }

    /// <summary>
    /// Provides access to <see cref="TutorialManager"/>
    /// </summary>
    public static TutorialManager TutorialManager { get { return Instance.tutorialManager; } }

    /// <summary>
    /// Provides access to <see cref="PubnubManager"/>
    /// </summary>
    public static PubnubManager PubnubManager { get { return Instance.pubnubManager; } }

    /// <summary>
    /// Created lazily on first access, so the capacities must be set before anything reads the
    /// cache; later changes to them have no effect.
    /// </summary>
    public static ICache<string, List<FeatureData>> GeometryCache
    {
      get
      {
        if (Instance.geometryCache == null)
        {
          // Holds up to geometryMemoryCapacity entries in memory and geometryHardwareCapacity in
          // the second layer, 10 and 20 by default.
          Instance.geometryCache = new LayeredCache<string, List<FeatureData>>(Instance.geometryMemoryCapacity, Instance.geometryHardwareCapacity);
        }

        return Instance.geometryCache;
      }
    }

    /// <summary>
    /// Lazily created like GeometryCache; territoryMemoryCapacity is read only once, at creation.
    /// </summary>
    public static ICache<string, TerritoryData> TerritoryCache
    {
      get
      {
        if (Instance.territoryCache == null)
        {
          Instance.territoryCache = new FixedSizeMemoryCache<string, TerritoryData>(Instance.territoryMemoryCapacity);
        }

        return Instance.territoryCache;
      }
    }

    #endregion

    public void Start()
    {
      // The flag only makes a second Start call a no-op; nothing is initialized here yet.
      if (!isInitialized)
      {
        isInitialized = true;
      }
    }

    public void Update()
    {

    }

    /// <summary>
    ///   <para>Does an object of type Managers exist somewhere in the Scene.</para>
    /// </summary>
    public bool Exists
    {
      // Searches the scene on every call, so avoid it in per-frame code; it does not depend on
      // this instance.
      get { return FindObjectOfType<Managers>() != null; }
    }
  }
}
