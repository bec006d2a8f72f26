/*
 * Drives the game's NGUI layer: it swaps full-screen panels, refreshes the HUD bars, opens message
 * boxes and notifications, and builds the radial popup menus for map areas and buildings. Panels
 * go through ShowPanel and HidePanel. These keep one current screen and a stack of earlier ones
 * that ShowPreviousScreen pops. Map clicks reach ShowAreaPopup or ShowPOIPopup, which pick a fixed
 * PopupSettings list from ownership, player position and raid state and pass it to ShowPopupMenu.
 * The chosen menu item's action then calls WWWManager, Game or a private info method. Start must
 * run before any loading, raid-bar or popup dismissal call, because it builds LoadingManager and
 * wires the animation-out callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    public class GUIManager : GameBehaviour
    {
        [Header("Faction Look and Feel")]
        public Color evolvedFactionColor;
        public Sprite evolvedFactionIcon;
        public Texture2D evolvedPlayerIcon;
        public Color humanFactionColor;
        public Sprite humanFactionIcon;
        public Texture2D humanPlayerICon;

        public GameObject factionSelection;

        [Header("Panels")] public InviteFriendsPanel inviteFriendsPanel;
        public JoinTeamPanel joinTeamPanel;
        public MessageBox messageBox;
        public MessageNotificationPanel messageNotification;
        public SignInPanel signIn;
        public SignupPanel signup;
        public NicknamePanel nicknamePanel;
        public CreateTeamPanel createTeamPanel;
        public GameObject hud;
        public ChatPanel chatPanel;
        public GameObject debugPanel;
        public BankDepositsPanelController bankPanel;
        public POISelectionPanel poiSelectionPanel;

        [Header("HUD")] public SizeBarWidget coinsBar;
        public SizeBarWidget energyBar;
        public ExperienceBar experienceBar;
        public SizeBarWidget powerBar;
        public UI2DSprite depositPopup;
        public UIButton inviteFriendsButton;
        public CameraControlButtonMethods cameraControls;

        [Header("Loading")] public GameObject loadingScreen;
        public GameObject losdingScreenBackground;

        [Header("Popups Object")] public PopupWidget popupMenu;
        public GameInfoPopupBoxes gameInfoPopupBoxes;
        public UpgradePopupBoxes upgradePopupBoxes;
        public GameInfoSmallPopupBoxes gameInfoSmallPopupBoxes;

        [Header("Message Info Box")] public InfoMessageBoxItem messageBoxItemPrefab;

        [Header("Point Of Interest Icon")] public List<StructureCategoryData> poiCategoryDatas;
        public List<StructureCategoryData> userPOICategoryDatas;

        [Header("Teams")] public List<Sprite> teamAvatars;

        [Header("Other")] public VideoManager videoManager;
        public GameObject mapIconRoot;
        public GameObject mapGrid;
        public PlayerGameIcon pointerForOtherPlayers;
        public Drone droneForOtherPlayers;
        public GameObject raidBarGameObject;

        [Header("Icons")] public List<Sprite> popupIcons;

        /// <summary>
        /// These names are the second argument of every PopupMenuItem below and label the icon of
        /// each menu button. GetPopupSprite matches such a name against the names of the sprites in
        /// popupIcons.
        /// </summary>
        const string infoIconName = "info";
        const string harvestIconName = "harvest";
        const string addPOIName = "add_poi";
        const string harvestDroneIconName = "harvest_drone";
        const string saveToBankIconName = "deposit";
        const string saveToBankDroneIconName = "deposit_drone";
        const string raidIconName = "raid";
        const string stopRaidIconName = "stop_raid";
        const string claimIconName = "claim";
        const string conquerIconName = "conquer";
        const string buildIconName = "build";
        const string upgradeIconName = "upgrade";

        [Header("In Game")]
        public MapIconAnimator areaSelector;
        public Texture humanIcon;
        public Texture evolvedIcon;
        public Texture generalIcon;

        //popup Menu actions
        readonly PopupSettings<Area> infoAreaPopup = new PopupSettings<Area>();

        /// <summary>
        /// Each PopupSettings field is a fixed collection of buttons: label, icon name, position on
        /// the ring, and the action run with the clicked Area or BuildingData. The lambdas sit in
        /// field initializers, which cannot use this, so they reach the instance's methods through
        /// GUIManager. infoAreaPopup above has no items at all.
        /// </summary>
        readonly PopupSettings<Area> addPOIButtonPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Build", addPOIName, PopupButtonPosition.BottomRight,
                area => GUIManager.ShowPoiSelectionPanel(area)),
            new PopupMenuItem<Area>("Harvest", harvestIconName, PopupButtonPosition.BottomLeft,
                area => WWWManager.TransferBaseToPlayer(area.id, false))
        };

        /// <summary>
        /// Used when the player stands in their own faction's area and it has no free building
        /// slots left, so only harvesting the area is offered.
        /// </summary>
        readonly PopupSettings<Area> harvestAreaPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Harvest", harvestIconName, PopupButtonPosition.BottomLeft,
                area => WWWManager.TransferBaseToPlayer(area.id, false))
        };

        /// <summary>
        /// Offered for an unclaimed area the player is standing in.
        /// </summary>
        readonly PopupSettings<Area> claimAreaPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Claim", claimIconName, PopupButtonPosition.BottomRight,
                area => WWWManager.ClaimArea(area.id))
        };

        /// <summary>
        /// Offered when the player is inside a raid already running on an area owned by another
        /// faction or by none.
        /// </summary>
        readonly PopupSettings<Area> stopRaidPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Finish Raid", raidIconName, PopupButtonPosition.BottomRight,
                area => WWWManager.EndRaid(area.id))
        };

        /// <summary>
        /// Starting a raid is refused locally when the area holds neither coins nor energy. For
        /// example, coins 0 and energy 0 only shows a notification, while coins 0 and energy 5
        /// calls WWWManager.StartRaid.
        /// </summary>
        readonly PopupSettings<Area> raidPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Start Raid", raidIconName, PopupButtonPosition.BottomRight, area =>
            {
                if (area.coins == 0 && area.energy == 0)
                {
                    GUIManager.ShowNotification("No resources to raid in the area.");
                }
                else
                {
                    WWWManager.StartRaid(area.id, area.geoLocation);
                }
            })
        };

        /// <summary>
        /// Used for the player's own area while it is being raided and the player is inside it:
        /// they can still harvest, and they can also block the raid.
        /// </summary>
        readonly PopupSettings<Area> infoAreaAndBlockRaidPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Harvest", harvestIconName, PopupButtonPosition.BottomLeft,
                area => WWWManager.TransferBaseToPlayer(area.id, false)),
            new PopupMenuItem<Area>("Block Raid", raidIconName, PopupButtonPosition.BottomRight,
                area => WWWManager.BlockRaid(area.id))
        };

        /// <summary>
        /// Lets the player block a raid on their own area from a distance, without being inside it.
        /// </summary>
        readonly PopupSettings<Area> blockRaidPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Block Raid", raidIconName, PopupButtonPosition.BottomRight,
                area => WWWManager.BlockRaid(area.id))
        };

        /// <summary>
        /// Not chosen by ShowPOIPopup; the menus that it does choose are below.
        /// </summary>
        readonly PopupSettings<BuildingData> poiInfoPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBuildingInfo(p))
        };

        /// <summary>
        /// Read-only bank menu, shown for a bank or vault in an area that the player's faction does
        /// not own.
        /// </summary>
        readonly PopupSettings<BuildingData> enemyPOIBankPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBankInfo(p))
        };

        /// <summary>
        /// Full menu for a non-bank building when the player is inside its area and that area is
        /// either owned by the player's faction or unclaimed.
        /// </summary>
        readonly PopupSettings<BuildingData> poiHarvestPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBuildingInfo(p)),
            new PopupMenuItem<BuildingData>("Harvest", harvestIconName, PopupButtonPosition.BottomLeft,
                p => WWWManager.HarvestPOI(p.areaId, p.id, false)),
            new PopupMenuItem<BuildingData>("Upgrade", upgradeIconName, PopupButtonPosition.TopLeft,
                p => GUIManager.ShowBuildingUpgrade(p))
        };

        /// <summary>
        /// Info-only menu for a non-bank building whose area the player's faction does not own, and
        /// the player is not inside an unclaimed one.
        /// </summary>
        readonly PopupSettings<BuildingData> enemyPOIPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBuildingInfo(p))
        };

        /// <summary>
        /// Full bank menu, shown only when the player's faction owns the area and the player is
        /// inside it; the deposit goes straight from player to bank.
        /// </summary>
        readonly PopupSettings<BuildingData> poiBankPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBankInfo(p)),
            new PopupMenuItem<BuildingData>("Transfer to Bank", saveToBankIconName, PopupButtonPosition.BottomRight,
                p => WWWManager.TransferMoneyPlayerToBank(p.areaId, p.id, false)),
            new PopupMenuItem<BuildingData>("Upgrade", upgradeIconName, PopupButtonPosition.TopLeft,
                p => GUIManager.ShowBuildingUpgrade(p))
        };

        /// <summary>
        /// Shown for the player's own non-bank building when the player is elsewhere; harvesting
        /// goes through Game.HarvestWithDrone instead of a direct request.
        /// </summary>
        readonly PopupSettings<BuildingData> distantPOIPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBuildingInfo(p)),
            new PopupMenuItem<BuildingData>("Harvest with Drone", harvestIconName, PopupButtonPosition.BottomLeft,
                Game.HarvestWithDrone)
        };

        /// <summary>
        /// Distant version of poiBankPopup: the deposit goes through a drone, and upgrading is not
        /// offered.
        /// </summary>
        readonly PopupSettings<BuildingData> distantBankPopup = new PopupSettings<BuildingData>
        {
            new PopupMenuItem<BuildingData>("Info", infoIconName, PopupButtonPosition.TopRight,
                p => GUIManager.ShowBankInfo(p)),
            new PopupMenuItem<BuildingData>("Drone to Bank", saveToBankIconName, PopupButtonPosition.BottomRight,
                Game.TransferFromPlayerToBankWithDrone)
        };

        /// <summary>
        /// Offered for an area the player's faction owns when the player is not inside it and no
        /// raid needs blocking.
        /// </summary>
        readonly PopupSettings<Area> distantAreaPopup = new PopupSettings<Area>
        {
            new PopupMenuItem<Area>("Harvest with Drone", harvestIconName, PopupButtonPosition.BottomLeft,
                Game.TransferFromAreaToPlayerWithDrone)
        };

        [Header("Cameras")] public Camera uiCamera;
        public Camera mapCamera;

        /// <summary>
        /// Map zoom moves the map camera along its Y axis. A smaller height is closer to the map,
        /// and both zoom methods clamp the height to the range from minMapDistance to
        /// maxMapDistance.
        /// </summary>
        [Header("Zoom")] public float defaultMapDistance;
        public float minMapDistance;
        public float maxMapDistance;
        public float zoomRate;

        /// <summary>
        /// Panels that were current before the one now shown, most recent on top. ShowPanel pushes
        /// onto it and UpdateScreenStack pops from it.
        /// </summary>
        Stack<GameObject> screenStack = new Stack<GameObject>();
        /// <summary>
        /// The panel now active through ShowPanel, or null after any HidePanel call; with null, the
        /// next ShowPanel neither pushes nor hides anything.
        /// </summary>
        GameObject currentScreen;
        bool chatFolded;
        /// <summary>
        /// The building icon now animated as selected, kept so AnimatePOIOut can reverse it before
        /// another one is selected.
        /// </summary>
        MapIconAnimator currentSelectedMapIcon;

        public Action onVideoDone;

        /// <summary>
        /// Starts at false, so any game mode other than Game or Tutorial blocks map input. In Game,
        /// input is allowed only while the popup menu, the info boxes and the message box are all
        /// inactive in the hierarchy. Tutorial adds the rule that TutorialManager.AllowMapClicks
        /// must be true. Each read is logged.
        /// </summary>
        public bool ShouldMapReceiveInput
        {
            get
            {
                var shouldMapReceiveInput = false;
                if (GameManager.GameMode == GameMode.EndOfGame)
                {
                    shouldMapReceiveInput = false;
                }

                if (GameManager.GameMode == GameMode.Game)
                {
                    shouldMapReceiveInput = !(popupMenu.gameObject.activeInHierarchy ||
                                              gameInfoPopupBoxes.gameObject.activeInHierarchy ||
                                              messageBox.gameObject.activeInHierarchy);
                }

                if (GameManager.GameMode == GameMode.Tutorial)
                {
                    if (!TutorialManager.AllowMapClicks)
                    {
                        shouldMapReceiveInput = false;
                    }
                    else
                    {
                        shouldMapReceiveInput = !(popupMenu.gameObject.activeInHierarchy ||
                                                  gameInfoPopupBoxes.gameObject.activeInHierarchy ||
                                                  messageBox.gameObject.activeInHierarchy);
                    }
                }

                Console.Log(ConsoleMessageType.Game,
                    $"{GameManager.GameMode} shouldMapReceiveInput {shouldMapReceiveInput}");
                return shouldMapReceiveInput;
            }
        }

        public MapIconAnimator CurrentSelectedMapIcon => currentSelectedMapIcon;

        public LoadingManager LoadingManager { get; private set; }

        private RaidBar raidBar;

        /// <summary>
        /// Creating LoadingManager here and starting its between-menus loading screen is why the
        /// later Show methods call StopBetweenMenus. The two callbacks deactivate the area selector
        /// and the popup menu only after their out animation has finished, so HidePopup can animate
        /// them out without hiding them abruptly.
        /// </summary>
        public void Start()
        {
            LoadingManager = new LoadingManager(loadingScreen, losdingScreenBackground);
            LoadingManager.StartBetweenMenus();
            areaSelector.OnAnimationOutDone = () => { areaSelector.gameObject.SetActive(false); };
            popupMenu.OnAnimationOutDone = () => { popupMenu.gameObject.SetActive(false); };
            raidBar = raidBarGameObject.GetComponent<RaidBar>();
        }


        private float guiPowerTimer;

        /// <summary>
        /// Builds up frame time and asks WWWManager for the player's power once per
        /// GameManager.powerIntervalDuration. The timer resets to zero and not to the overshoot.
        /// For example, with an interval of 1 and frames of 0.3 the request fires at 1.2, and the
        /// next one counts again from zero.
        /// </summary>
        public void Update()
        {
            guiPowerTimer += Time.deltaTime;
            if (guiPowerTimer >= GameManager.powerIntervalDuration)
            {
                guiPowerTimer = 0.0f;
                WWWManager.UpdatePlayerPower();
            }
        }

        bool depositPopupFolded;

        public void ToggleDepositPopup()
        {
            Console.Log(ConsoleMessageType.Input, "Deposit popup clicked");
        }

        /// <summary>
        /// Looks up the area by id in Game.GameGrid and hands it to the raid bar together with
        /// raidData and endAction. The raid bar comes from raidBarGameObject in Start, so Start
        /// must have run first.
        /// </summary>
        public void StartRaidBar(string areaId, RaidData raidData, Action endAction)
        {
            Area area = Game.GameGrid[areaId];
            raidBar.Init(area, raidData, endAction);
        }

        public void StopRaidBar()
        {
            raidBar.DeInit(false);
        }

        /// <summary>
        /// GameManager.StartLogin is passed as the callback of the intro video, so login starts
        /// from the video manager.
        /// </summary>
        public void ShowVideoSplashScreen()
        {
            videoManager.PlayIntroVideo(GameManager.StartLogin);
        }

        public void HideCurrentPanel()
        {
            HidePanel(currentScreen);
        }

        /// <summary>
        /// The panel is made active before Init, so the signup panel is set up with the referral
        /// code and the player's current faction while it is already showing.
        /// </summary>
        public void ShowSignup(string referralCode)
        {
            GUIManager.LoadingManager.StopBetweenMenus();
            ShowPanel(signup);
            signup.Init(referralCode, GameManager.PlayerData.Faction);
        }

        /// <summary>
        /// Besides showing the faction picker, this removes the email and password entries stored
        /// under "drasania" in GLPlayerPrefs.
        /// </summary>
        public void ShowFactionSelection()
        {
            LoadingManager.StopBetweenMenus();
            ShowPanel(factionSelection);
            GLPlayerPrefs.Delete("drasania", "email");
            GLPlayerPrefs.Delete("drasania", "password");
        }

        public void ShowSignIn()
        {
            ShowPanel(signIn);
            signIn.Init();
        }

        public void HideHud()
        {
            HidePanel(hud);
        }

        /// <summary>
        /// Every bar is set up from the current PlayerData, with its maximum taken from
        /// Game.settings. The invite button and camera controls appear only in GameMode.Game, so
        /// they stay hidden in the tutorial.
        /// </summary>
        public void ShowHud()
        {
            ShowPanel(hud);
            LoadingManager.StopBetweenMenus();
            coinsBar.Init(GameManager.PlayerData.carriedCoins, Game.settings.maxPlayerCoinsInUI);
            energyBar.Init(GameManager.PlayerData.carriedEnergy, Game.settings.maxPlayerEnergyInUI);
            powerBar.Init(GameManager.PlayerData.power, Game.settings.maxPlayerPowerInUI);
            experienceBar.Init(GameManager.PlayerData.nickName, GameManager.PlayerData.experience,
                Game.settings.experiencePerLevel, GameManager.PlayerData.level);
            inviteFriendsButton.gameObject.SetActive(GameManager.GameMode == GameMode.Game);
            cameraControls.gameObject.SetActive(GameManager.GameMode == GameMode.Game);
        }

        /// <summary>
        /// Passes the current carried coins, carried energy, power and experience to bars that are
        /// already set up, and refreshes the bank panel. ShowHud must have run before this so the
        /// bars hold their maximums.
        /// </summary>
        public void UpdateHud()
        {
            coinsBar.UpdateBarValue(GameManager.PlayerData.carriedCoins);
            energyBar.UpdateBarValue(GameManager.PlayerData.carriedEnergy);
            powerBar.UpdateBarValue(GameManager.PlayerData.power);
            Console.Log(ConsoleMessageType.GUI,
                $"Player resources {GameManager.PlayerData.totalCoins} {GameManager.PlayerData.totalEnergy}");
            experienceBar.UpdateBarValue(GameManager.PlayerData.nickName, GameManager.PlayerData.experience,
                Game.settings.experiencePerLevel, GameManager.PlayerData.level);
            GUIManager.bankPanel.UpdateData();
        }

        /// <summary>
        /// Uses DoNothing as the dismiss handler, so closing the box has no effect beyond hiding
        /// it.
        /// </summary>
        public void ShowError(string message)
        {
            ShowError(message, DoNothing);
        }

        /// <summary>
        /// The loading screen is hidden unconditionally so that it cannot cover the error box.
        /// NotifyMessageBoxHidden becomes the box's hide callback, and dismissHandler is passed on
        /// to the box beside it.
        /// </summary>
        public void ShowError(string message, Action<bool> dismissHandler)
        {
            LoadingManager.HideUnconditionally();
            Console.LogError(ConsoleMessageType.Message, message);
            messageBox.gameObject.SetActive(true);
            messageBox.Init(message, NotifyMessageBoxHidden, dismissHandler);
        }

        /// <summary>
        /// Same as ShowError, except the loading screen stays as it is and the message is logged as
        /// information rather than as an error.
        /// </summary>
        public void ShowMessage(string message, Action<bool> dismissHandler)
        {
            Console.Log(ConsoleMessageType.Message, message);
            messageBox.gameObject.SetActive(true);
            messageBox.Init(message, NotifyMessageBoxHidden, dismissHandler);
        }

        public void ShowNicknamePanel(SignupData partialSignupData)
        {
            nicknamePanel.Init(partialSignupData);
            nicknamePanel.gameObject.SetActive(true);
        }

        public void ShowNotification(string message)
        {
            Console.Log(ConsoleMessageType.Message, message);
            messageNotification.Open(message);
        }

        /// <summary>
        /// Called by the message box when it closes. In the tutorial it also tells TutorialManager,
        /// so the tutorial waits for the player to dismiss each message.
        /// </summary>
        public void NotifyMessageBoxHidden()
        {
            if (GameManager.GameMode == GameMode.Tutorial)
            {
                messageBox.gameObject.SetActive(false);
                TutorialManager.NotifyMessageDismissed();
            }
            else
            {
                messageBox.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes the message box from code, with the same tutorial notification as
        /// NotifyMessageBoxHidden.
        /// </summary>
        public void HideMessage()
        {
            if (GameManager.GameMode == GameMode.Tutorial)
            {
                messageBox.gameObject.SetActive(false);
                TutorialManager.NotifyMessageDismissed();
            }
            else
            {
                messageBox.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// restartStack clears the screen history, so ShowPreviousScreen cannot go back past the
        /// join-team panel.
        /// </summary>
        public void ShowJoinTeamPanel(List<TeamData> teams)
        {
            ShowPanel(joinTeamPanel, true);
            joinTeamPanel.Init(GameManager.City, teams, GameManager.PlayerData.Faction);
        }

        public void ShowCreateTeamPanel()
        {
            ShowPanel(createTeamPanel);
            createTeamPanel.Init(GameManager.PlayerData.Faction);
        }

        /// <summary>
        /// Goes back one panel through UpdateScreenStack. Nothing happens if the stack is empty or
        /// no panel is current.
        /// </summary>
        public void ShowPreviousScreen()
        {
            UpdateScreenStack();
        }

        /// <summary>
        /// In GameMode.Game, clearing currentScreen stops ShowPanel from hiding the current panel
        /// or pushing it onto the stack. The invite panel then opens over the game with no back
        /// entry, and CloseInvitePanel restores the HUD itself.
        /// </summary>
        public void ShowInviteFriendsPanel()
        {
            inviteFriendsPanel.Init(GameManager.PlayerData.Faction);
            if (GameManager.GameMode == GameMode.Game)
            {
                currentScreen = null;
            }

            ShowPanel(inviteFriendsPanel);
        }

        /// <summary>
        /// Finds the first team avatar sprite whose name equals avatarName; List.Find returns null
        /// when there is none.
        /// </summary>
        public Sprite GetAvatar(string avatarName)
        {
            return teamAvatars.Find(a => a.name == avatarName);
        }

        /// <summary>
        /// The branch depends on the exact runtime type, because GetType() is compared for
        /// equality, so a subclass of either data type matches neither branch and gets no popup. In
        /// both branches the icon is animated as selected before a menu is chosen.
        /// </summary>
        public void ShowPOIPopup(BuildingData poi, MapIconAnimator mapAnimator)
        {
            if (poi.GetType() == typeof(PointOfInterestData))
            {
                var poiData = (PointOfInterestData) poi;
                switch (poiData.category)
                {
                    // Bank rule: owned by the player's faction with the player inside gives the
                    // full bank menu, owned but away gives the drone menu, and anything else gives
                    // the read-only bank menu.
                    case PointOfInterestCategory.Bank:
                        GUIManager.AnimatePOIIn(mapAnimator);
                        if (Game.IsOwnedByPlayerFaction(poi.areaId) && Game.IsPlayerInArea(poi.areaId))
                        {
                            ShowPopupMenu(poiBankPopup, poi, poi.geoLocation);
                        }
                        else if (Game.IsOwnedByPlayerFaction(poi.areaId))
                        {
                            ShowPopupMenu(distantBankPopup, poi, poi.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(enemyPOIBankPopup, poi, poi.geoLocation);
                        }

                        break;
                    // Energy, Other and any other category share the default handling. For
                    // example, a building in an unclaimed area the player is inside gets the
                    // harvest menu, but from outside the same area it gets the info-only enemy
                    // menu, because only faction ownership leads to the distant menu.
                    case PointOfInterestCategory.Energy:
                    case PointOfInterestCategory.Other:
                    default:
                        GUIManager.AnimatePOIIn(mapAnimator);
                        if ((Game.IsOwnedByPlayerFaction(poi.areaId) || !Game.GetArea(poi.areaId).Claimed) &&
                            Game.IsPlayerInArea(poi.areaId))
                        {
                            ShowPopupMenu(poiHarvestPopup, poi, poi.geoLocation);
                        }
                        else if (Game.IsOwnedByPlayerFaction(poi.areaId))
                        {
                            ShowPopupMenu(distantPOIPopup, poi, poi.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(enemyPOIPopup, poi, poi.geoLocation);
                        }

                        break;
                }
            }
            else if (poi.GetType() == typeof(StructureData))

            {
                var poiData = (StructureData) poi;
                switch (poiData.category)
                {
                    // A vault gets the same choice of menus as a bank point of interest.
                    case StructureCategory.Vault:
                        GUIManager.AnimatePOIIn(mapAnimator);
                        if (Game.IsOwnedByPlayerFaction(poi.areaId) && Game.IsPlayerInArea(poi.areaId))
                        {
                            ShowPopupMenu(poiBankPopup, poi, poi.geoLocation);
                        }
                        else if (Game.IsOwnedByPlayerFaction(poi.areaId))
                        {
                            ShowPopupMenu(distantBankPopup, poi, poi.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(enemyPOIBankPopup, poi, poi.geoLocation);
                        }

                        break;
                    // These named categories and any others share the harvest, distant and enemy
                    // choice used for non-bank points of interest.
                    case StructureCategory.SolarPanel:
                    case StructureCategory.CryptoMiner:
                    case StructureCategory.Warehouse:
                    case StructureCategory.Armory:
                    case StructureCategory.EMP:
                    case StructureCategory.Other:
                    default:
                        GUIManager.AnimatePOIIn(mapAnimator);
                        if ((Game.IsOwnedByPlayerFaction(poi.areaId) || !Game.GetArea(poi.areaId).Claimed) &&
                            Game.IsPlayerInArea(poi.areaId))
                        {
                            ShowPopupMenu(poiHarvestPopup, poi, poi.geoLocation);
                        }
                        else if (Game.IsOwnedByPlayerFaction(poi.areaId))
                        {
                            ShowPopupMenu(distantPOIPopup, poi, poi.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(enemyPOIPopup, poi, poi.geoLocation);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// The area selector is given its icon, placed at the map position of the area's location,
        /// and animated in before a menu is chosen. A null ownerFaction counts as foreign, and
        /// inside a foreign area the raid state picks between starting and finishing a raid. Inside
        /// the player's own area, a running raid comes first, then free slots, then plain harvest.
        /// Outside the area, only the player's own areas get actions; any other area gets
        /// infoAreaPopup, which has no buttons.
        /// </summary>
        public void ShowAreaPopup(Area area)
        {
            SetAreaSelectorIcon(area);
            areaSelector.gameObject.SetActive(true);
            areaSelector.transform.localPosition = Game.Map[area.geoLocation];
            areaSelector.AnimateIn();
            if (Game.IsPlayerInArea(area))
            {
                if (area.Claimed)
                {
                    var faction = area.ownerFaction;
                    if (faction != GameManager.PlayerData.Faction || faction == null)
                    {
                        if (!area.raidData.isBeingRaided)
                        {
                            ShowPopupMenu(raidPopup, area, area.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(stopRaidPopup, area, area.geoLocation);
                        }
                    }
                    else
                    {
                        if (area.raidData.isBeingRaided)
                        {
                            ShowPopupMenu(infoAreaAndBlockRaidPopup, area, area.geoLocation);
                        }
                        else if (area.slotsLeft > 0)
                        {
                            ShowPopupMenu(addPOIButtonPopup, area, area.geoLocation);
                        }
                        else
                        {
                            ShowPopupMenu(harvestAreaPopup, area, area.geoLocation);
                        }
                    }
                }
                else
                {
                    ShowPopupMenu(claimAreaPopup, area, area.geoLocation);
                }
            }
            else if (area.Claimed && area.raidData.isBeingRaided && Game.IsOwnedByPlayerFaction(area.id))
            {
                ShowPopupMenu(blockRaidPopup, area, area.geoLocation);
            }
            else if (Game.IsOwnedByPlayerFaction(area.id))
            {
                ShowPopupMenu(distantAreaPopup, area, area.geoLocation);
            }
            else
            {
                ShowPopupMenu(infoAreaPopup, area, area.geoLocation);
            }
        }

        /// <summary>
        /// A claimed area shows the human texture only when its owner faction is Human. A claimed
        /// area with any other owner, null included, shows the evolved texture, and an unclaimed
        /// area shows the general texture.
        /// </summary>
        private void SetAreaSelectorIcon(Area area)
        {
            if (area.Claimed)
            {
                if (area.ownerFaction == Faction.Human && area.ownerFaction != null)
                {
                    areaSelector.mainIconRenderer.material.mainTexture = humanIcon;
                }
                else
                {
                    areaSelector.mainIconRenderer.material.mainTexture = evolvedIcon;
                }
            }
            else
            {
                areaSelector.mainIconRenderer.material.mainTexture = generalIcon;
            }
        }

        public StructureCategoryData SearchPOICategoryData(BuildingData poiData)
        {
            return null;
        }

        /// <summary>
        /// Places the player box over the player's 3D position on the map. In the tutorial it also
        /// reports the click to TutorialManager.
        /// </summary>
        public void ShowPlayerMessageBox(PlayerData player, Vector3 playerPosition)
        {
            Console.Log(ConsoleMessageType.GUI, "Show message box player information " + player.ID);
            gameInfoPopupBoxes.gameObject.SetActive(true);
            gameInfoPopupBoxes.InitPlayerInformation(player);
            PositionOver3D(gameInfoPopupBoxes.playerBox, playerPosition);
            if (GameManager.GameMode == GameMode.Tutorial)
            {
                TutorialManager.NotifyClickedOnPlayer();
            }
        }

        public void ShowChat()
        {
            chatPanel.gameObject.SetActive(true);
        }

        public void ShowNationalChat()
        {
            chatPanel.chatAreaController.ShowNational();
        }

        public void ShowRegionalChat()
        {
            chatPanel.chatAreaController.ShowRegional();
        }

        public void ShowLocalChat()
        {
            chatPanel.chatAreaController.ShowLocal();
        }

        public void SendChatMessage()
        {
            chatPanel.chatAreaController.PublishMessage();
        }

        /// <summary>
        /// Reverses the selection animation of the current building icon, if there is one, and
        /// forgets it. Calling it twice is harmless.
        /// </summary>
        public void AnimatePOIOut()
        {
            if (currentSelectedMapIcon != null)
            {
                currentSelectedMapIcon.AnimateOut();
                currentSelectedMapIcon = null;
            }
        }

        /// <summary>
        /// Clears any earlier selection first, so at most one building icon stays animated as
        /// selected.
        /// </summary>
        public void AnimatePOIIn(MapIconAnimator poi)
        {
            AnimatePOIOut();
            currentSelectedMapIcon = poi;
            poi.AnimateIn();
        }

        /// <summary>
        /// In the tutorial, the popup stays open until TutorialManager allows it to close, and
        /// closing it is reported. Outside the tutorial it always closes.
        /// </summary>
        public void HidePopupIfPossible()
        {
            if (GameManager.GameMode == GameMode.Tutorial)
            {
                if (TutorialManager.CanDimissDialog())
                {
                    HidePopup();
                    TutorialManager.NotifyDialogDismissed();
                }
            }
            else
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Closes everything that a map click may have opened: the popup menu, the selected
        /// building icon, the small info boxes and the area selector. The area selector becomes
        /// inactive only once its out animation is done, through the callback set in Start.
        /// </summary>
        public void HidePopup()
        {
            Console.Log(ConsoleMessageType.GUI, "Popup Menu has been dismiss after execution of his action.");
            popupMenu.Dismiss();
            AnimatePOIOut();
            gameInfoSmallPopupBoxes.DismissIfPossible();

            if (areaSelector.gameObject.activeInHierarchy)
            {
                areaSelector.AnimateOut();
            }
        }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no sprite in popupIcons has this
        /// name, so every icon name used by a menu needs a matching sprite.
        /// </summary>
        public Sprite GetPopupSprite(string iconName)
        {
            return popupIcons.First(icon => icon.name == iconName);
        }

        /// <summary>
        /// Moves the component's parent transform, not the component itself, so that the UI sits
        /// over the world point as seen by the map camera; the UI camera is used for the
        /// conversion.
        /// </summary>
        public void PositionOver3D(Component uiComponent, Vector3 worldPosition)
        {
            NGUIMath.OverlayPosition(uiComponent.transform.parent, worldPosition, mapCamera, uiCamera);
        }

        /// <summary>
        /// Outside GameMode.Game, closing the invite panel switches run mode and game mode to Game
        /// and starts the game from fresh player data behind the loading screen. Inside the game,
        /// it just hides the panel and shows the HUD again.
        /// </summary>
        public void CloseInvitePanel()
        {
            if (GameManager.GameMode != GameMode.Game)
            {
                LoadingManager.StartBetweenMenus();
                GameManager.RunMode = RunMode.Game;
                GameManager.GameMode = GameMode.Game;
                WWWManager.GetPlayerDataAndStartGame();
            }
            else
            {
                HidePanel(inviteFriendsPanel);
                ShowHud();
            }
        }

        public void ResetZoom()
        {
            mapCamera.transform.SetY(defaultMapDistance);
        }

        /// <summary>
        /// Lowers the camera by zoomRate per second of frame time, clamped at minMapDistance. For
        /// example, at height 50 with zoomRate 100 and a frame of 0.02 seconds, the new height is
        /// 48. Nothing happens once the camera is at the minimum.
        /// </summary>
        public void IncZoom()
        {
            Vector3 camPos = mapCamera.transform.position;
            if (camPos.y > minMapDistance)
            {
                var distance = Mathf.Clamp(mapCamera.transform.position.y - Time.deltaTime * zoomRate,
                    minMapDistance, maxMapDistance);
                mapCamera.transform.SetY(distance);
            }
        }

        /// <summary>
        /// Raises the camera by zoomRate per second of frame time, clamped at maxMapDistance. For
        /// example, at height 50 with zoomRate 100 and a frame of 0.02 seconds, the new height is
        /// 52.
        /// </summary>
        public void DecZoom()
        {
            Vector3 camPos = mapCamera.transform.position;
            if (camPos.y < maxMapDistance)
            {
                var distance = Mathf.Clamp(mapCamera.transform.position.y + Time.deltaTime * zoomRate,
                    minMapDistance, maxMapDistance);
                mapCamera.transform.SetY(distance);
            }
        }

        /// <summary>
        /// Blocked in the tutorial unless TutorialManager allows info boxes. When Game.BankDetails
        /// has no entry for this bank, a placeholder with the bank's id and an empty list of
        /// account holders is shown.
        /// </summary>
        private void ShowBankInfo(BuildingData poiData)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            gameInfoPopupBoxes.gameObject.SetActive(true);
            if (Game.BankDetails.ContainsKey(poiData.id))
            {
                Console.Log(ConsoleMessageType.Game, $"Showing Bank Info for bank with ID: {poiData.id}");
                gameInfoPopupBoxes.InitBuildingInformation(poiData, Game.BankDetails[poiData.id]);
            }
            else
            {
                Console.Log(ConsoleMessageType.Game,
                    $"Showing Bank Info, but no informations found for bank with ID: {poiData.id}. Creating dummy data");
                var data = new BankDetails();
                data.id = poiData.id;
                data.accountHolders = new List<AccountHolder>();
                gameInfoPopupBoxes.InitBuildingInformation(poiData, data);
            }
        }

        private void ShowBuildingInfo(BuildingData poi)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            gameInfoPopupBoxes.gameObject.SetActive(true);
            gameInfoPopupBoxes.InitBuildingInformation(poi);
        }

        public void ShowSmallBuildingInfo(BuildingData poi)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            gameInfoSmallPopupBoxes.gameObject.SetActive(true);
            gameInfoSmallPopupBoxes.InitPOIInformation(poi);
        }

        /// <summary>
        /// Small-box version of ShowBankInfo, with the same tutorial check and the same placeholder
        /// when no bank details are found.
        /// </summary>
        public void ShowSmallBankInfo(BuildingData poiData)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            gameInfoSmallPopupBoxes.gameObject.SetActive(true);
            if (Game.BankDetails.ContainsKey(poiData.id))
            {
                Console.Log(ConsoleMessageType.Game, $"Showing Bank Info for bank with ID: {poiData.id}");
                gameInfoSmallPopupBoxes.InitBankInformation(poiData, Game.BankDetails[poiData.id]);
            }
            else
            {
                Console.Log(ConsoleMessageType.Game,
                    $"Showing Bank Info, but no informations found for bank with ID: {poiData.id}. Creating dummy data");
                var data = new BankDetails();
                data.id = poiData.id;
                data.accountHolders = new List<AccountHolder>();
                gameInfoSmallPopupBoxes.InitBankInformation(poiData, data);
            }
        }

        /// <summary>
        /// Uses the same ownership test as ShowAreaPopup: an area with no owner or a foreign owner
        /// gets the general view, and the player's own faction gets the owner view.
        /// </summary>
        public void ShowSmallAreaInfo(Area area)
        {
            gameInfoSmallPopupBoxes.gameObject.SetActive(true);
            var faction = area.ownerFaction;
            if (faction != GameManager.PlayerData.Faction || faction == null)
            {
                gameInfoSmallPopupBoxes.InitAreaInformation(area);
            }
            else
            {
                gameInfoSmallPopupBoxes.InitYourAreaInformation(area);
            }
        }

        private void ShowBuildingUpgrade(BuildingData poi)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            upgradePopupBoxes.gameObject.SetActive(true);
            upgradePopupBoxes.InitBuildingUpgrade(poi);
        }

        /// <summary>
        /// The category list offered for building comes from userPOICategoryDatas, not from
        /// poiCategoryDatas.
        /// </summary>
        private void ShowPoiSelectionPanel(Area area)
        {
            poiSelectionPanel.gameObject.SetActive(true);
            poiSelectionPanel.Init(userPOICategoryDatas, area);
        }

        private void ShowAreaInfo(Area area)
        {
            if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanShowInfo()) return;
            Console.Log(ConsoleMessageType.GUI, "Show message box area " + area.id);
            gameInfoPopupBoxes.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the current panel, then activates the panel on top of the stack and makes it
        /// current. It returns early on an empty stack, and it does nothing when no panel is
        /// current, so a cleared currentScreen blocks going back.
        /// </summary>
        private void UpdateScreenStack()
        {
            if (screenStack.Count < 1) return;

            if (currentScreen != null)
            {
                Console.Log(ConsoleMessageType.GUI, "removing " + currentScreen.name);
                HidePanel(currentScreen);
                var newCurrentScreen = screenStack.Pop();
                newCurrentScreen.gameObject.SetActive(true);
                currentScreen = newCurrentScreen;
                Console.Log(ConsoleMessageType.GUI, "show " + currentScreen.name);
                Console.Log(ConsoleMessageType.GUI, "current stack size" + screenStack.Count);
            }
        }

        /// <summary>
        /// The popup is activated first and its earlier buttons are removed before Init builds the
        /// new ones, so buttons from an earlier menu do not remain.
        /// </summary>
        private void ShowPopupMenu<T>(PopupSettings<T> settings, T area, GeoLocation location)
        {
            popupMenu.gameObject.SetActive(true);
            popupMenu.CleanChildren();
            popupMenu.Init(settings, area, location);
        }

        /// <summary>
        /// Showing the panel that is already current does nothing. Otherwise the current panel is
        /// pushed onto the stack, or the whole stack is cleared when restartStack is set, and then
        /// it is hidden. For example, going from sign-in to signup pushes sign-in, so
        /// ShowPreviousScreen can bring it back.
        /// </summary>
        private void ShowPanel(GameObject screen, bool restartStack = false)
        {
            Console.Log(ConsoleMessageType.GUI, "show " + screen.name);

            if (currentScreen == screen) return;

            if (currentScreen != null)
            {
                if (restartStack)
                {
                    screenStack.Clear();
                }
                else
                {
                    screenStack.Push(currentScreen);
                }

                HidePanel(currentScreen);
            }

            screen.gameObject.SetActive(true);
            currentScreen = screen;

            Console.Log(ConsoleMessageType.GUI, "current stack size" + screenStack.Count);
        }

        /// <summary>
        /// Clears currentScreen whatever screen was passed in, so hiding a screen that is not
        /// current, such as the HUD, also drops the current panel from the history.
        /// </summary>
        private void HidePanel(GameObject screen)
        {
            Console.Log(ConsoleMessageType.GUI, "hide " + screen.name);
            screen.gameObject.SetActive(false);
            currentScreen = null;
        }

        private void HidePanel(MonoBehaviour screen)
        {
            HidePanel(screen.gameObject);
        }

        private void ShowPanel(MonoBehaviour screen, bool restartStack = false)
        {
            ShowPanel(screen.gameObject, restartStack);
        }
    }
}
