/*
 * Runs a scripted tutorial as a chain of steps on the live map. It replaces the player's resources
 * for the tutorial's duration and restores them afterwards. Each InitStep method sets CurrentStep,
 * shows text in the panel and calls InitNextStep, which registers the following step as both the
 * Next button's click action and nextAction. Steps advance either through that button or through
 * the Notify methods, which call GotoNextStep only when CurrentStep is the step they expect. The
 * Can methods let other game code ask whether an interaction is allowed at the current step. Init
 * must be called first, and the chain ends in WatchVideo, whose video callback CloseTutorial
 * resets the map, restores resources and returns to the menus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DrasaNia;
using System;
using Gamelogic;
using System.Linq;

namespace DrasaNia
{
    public class TutorialManager : GameBehaviour
    {
        [Header("GUI")]
        public UILabel titleLabel;
        public UILabel bodyLabel;
        public UIButton buttonNext;
        public GameObject tutorialPanel;

        [Header("Tutorial Objects and Data")]
        public GameObject playerRoot;
        public GameObject otherPlayersRoot;
        public List<PlayerGameIcon> playerPointers;
        /// <summary>
        /// Scripted tutorial players: entries 0 and 2 are Human and entry 1 is Evolved. InitAreas
        /// and GetEnemyArea rely on entry 0 being Human and entry 1 Evolved to give areas to the
        /// player's faction or to the other one.
        /// </summary>
        public List<PlayerData> playerData = new List<PlayerData>()
        { 
            new PlayerData()
            {
                ID = "Tutorial0",
                Faction = Faction.Human,
                carriedCoins = 10,
                carriedEnergy = 10,
                totalCoins = 20,
                totalEnergy = 30,
                coinsCarryLimit = 20,
                energyCarryLimit = 20,
                power = 100,
            },

            new PlayerData()
            {
                nickName = "Player 1",
                ID = "Tutorial1",
                Faction = Faction.Evolved,
                carriedCoins = 10,
                carriedEnergy = 10,
                totalCoins = 30,
                totalEnergy = 50,
                coinsCarryLimit = 20,
                energyCarryLimit = 20,
                power = 100,
            },

            new PlayerData()
            {
                nickName = "Player 2",
                ID = "Tutorial2",
                Faction = Faction.Human,
                carriedCoins = 10,
                carriedEnergy = 10,
                totalCoins = 70,
                totalEnergy = 40,
                coinsCarryLimit = 20,
                energyCarryLimit = 20,
                power = 100,
            }
        };
        public BobbingAnimation arrow;
        /// <summary>
        /// Only this class changes it: steps that wait for a map tap set it true, while Init,
        /// InitStep8_2 and EnableNextStep set it false.
        /// </summary>
        public bool AllowMapClicks{get; private set;}
        public TutorialStep CurrentStep{ get; private set; }
        public PlayerGameIcon enemyRaider;

        /// <summary>
        /// The step to run next, kept alongside the button's action so Notify methods can advance
        /// without a click.
        /// </summary>
        private Action nextAction;
        /// <summary>
        /// Real resource values captured by SaveResources before the tutorial overwrites them, and
        /// written back by RestoreResources on close.
        /// </summary>
        private int savedTotalCoins;
        private int savedTotalEnergy;
        private int savedCarriedCoins;
        private int savedCarriedEnergy;

        /// <summary>
        /// Area identifiers passed to Game for claiming, positioning and raids; InitAreas assigns
        /// their owners.
        /// </summary>
        public const string AreaWithPOI = "1202213311101001031";
        public const string AreaWithBank = "1202213311101000130";
        public const string AnotherArea1 = "1202213311101001003";
        public const string AnotherArea2 = "1202213311101001020";
        public const string AnotherArea3 = "1202213311101001022";
        public const string PlayerArea = "1202213311101001021";

        public static readonly GeoLocation TutorialGeoLocation = new GeoLocation(11.12489f, 46.07216f);
        /// <summary>
        /// Added to an area's Unity position before the arrow is placed relative to it.
        /// </summary>
        private readonly static Vector3 AreaOffset = new Vector3(0f, 0f, -0.32f);

        /// <summary>
        /// SaveResources has to run before SetResourcesForTutorial; otherwise the saved values
        /// would already be the tutorial ones, and closing would not give back the real totals.
        /// InitNextStep(false, null) hides the button and clears any leftover action before
        /// InitStep1_1 registers the first real transition.
        /// </summary>
        public void Init()
        {
            GUIManager.UpdateHud();
            SaveResources();
            SetResourcesForTutorial();
            Game.ClearClaimedAreas();

            GameManager.GameMode = GameMode.Tutorial;
            tutorialPanel.SetActive(true);

            InitNextStep(false, null);
            AllowMapClicks = false;

            // The player's own icon is built from GameManager.PlayerData, unlike the scripted
            // players that ShowPlayers sets up from playerData.
            playerRoot.GetComponent<PlayerGameIcon>().Init(GameManager.PlayerData);
            InitStep1_1("Navigation", "Greetings, soldier. \nWelcome to DrasaNia basic training.");
        }

        /// <summary>
        /// Sets totals and carried amounts to 10 and power to 100; carry limits are left unchanged.
        /// </summary>
        private static void SetResourcesForTutorial()
        {
            GameManager.PlayerData.totalCoins = 10;
            GameManager.PlayerData.totalEnergy = 10;
            GameManager.PlayerData.carriedCoins = 10;
            GameManager.PlayerData.carriedEnergy = 10;
            GameManager.PlayerData.power = 100;
        }

        private void SaveResources()
        {
            savedTotalCoins = GameManager.PlayerData.totalCoins;
            savedTotalEnergy = GameManager.PlayerData.totalEnergy;
            savedCarriedCoins = GameManager.PlayerData.carriedCoins;
            savedCarriedEnergy = GameManager.PlayerData.carriedEnergy;
            Console.Log(ConsoleMessageType.Game, savedTotalCoins.ToString());
            Console.Log(ConsoleMessageType.Game, savedTotalEnergy.ToString());
        }

        /// <summary>
        /// The TutorialButton and nextAction receive the same delegate, so a click and a
        /// GotoNextStep call lead to the same step. Passing false hides the button, which leaves
        /// the step waiting for a Notify call or a callback.
        /// </summary>
        private void InitNextStep(bool isButtonInitiallyActive, Action nextButtonAction)
        {
            buttonNext.gameObject.SetActive(isButtonInitiallyActive);
            buttonNext.GetComponent<TutorialButton>().OnClickAction = nextButtonAction;
            nextAction = nextButtonAction;
        }

        /// <summary>
        /// The only step whose text comes from the caller; it is button-driven and leads to
        /// InitStep1_2.
        /// </summary>
        private void InitStep1_1(string title, string body)
        {
            CurrentStep = TutorialStep.Step1_1;
            UpdateMessagePopup(title, body);
            InitNextStep(true , InitStep1_2);
        }

        private void InitStep1_2()
        {
            CurrentStep = TutorialStep.Step1_2;
            UpdateMessagePopup("Navigation", "This DrasaNia Beta gives an overview of how to perform basic functions such as claiming territories for our faction.");
            InitNextStep(true, InitStep1_3);
        }

        private void InitStep1_3()
        {
            CurrentStep = TutorialStep.Step1_3;
            UpdateMessagePopup("Navigation", "This is the Tactical Map Beta Version. \nIt will track your movement and display the situation of the battlefield around you.");
            InitNextStep(true, InitStep2_1);
        }

        private void InitStep2_1()
        {
            CurrentStep = TutorialStep.Step2_1;
            UpdateMessagePopup("Areas", "The map is divided into Areas. \nBlue areas are claimed by the Humans, yellow by the Evolved.");
            InitNextStep(true, InitStep2_2);
            InitAreas();
        }

        private void InitStep2_2()
        {
            CurrentStep = TutorialStep.Step2_2;
            UpdateMessagePopup("Areas", "In actual game play, areas will contain POIs (Points Of Interest), granting resources and tactical advantages when controlled.");
            // Leads to InitStep4_1, passing over step 3.
            InitNextStep(true, InitStep4_1);
        }

        /// <summary>
        /// First interactive step. The button is hidden and map clicks are allowed, so the flow
        /// waits until NotifiyOnAreaClick sees Step4_1 and runs InitStep4_2. The arrow sits 0.3
        /// right of and 0.25 below the offset area position.
        /// </summary>
        private void InitStep4_1()
        {
            CurrentStep = TutorialStep.Step4_1;
            MoveToPlayerArea();
            Vector3 pos = Game.GetUnityPosition(PlayerArea) + AreaOffset;
            arrow.transform.SetXYZ(pos.x + 0.3f, pos.y - 0.25f, pos.z);
            arrow.StartAnimation();
            UpdateMessagePopup("Claiming areas", "Grey areas are free. You can claim them for our faction!\n\nTap on your current area.");
            AllowMapClicks = true;
            InitNextStep(false, InitStep4_2);

            otherPlayersRoot.SetActive(false);
        }

        /// <summary>
        /// Hides the panel while the claim happens. CanClaim is true only here, and either
        /// NotifyAreaClaimed or NotifyMessageDismissed moves on to InitStep4_3.
        /// </summary>
        private void InitStep4_2()
        {
            CurrentStep = TutorialStep.Step4_2;
            arrow.StopAnimation();
            tutorialPanel.SetActive(false);
            InitNextStep(false, InitStep4_3);
        }

        private void InitStep4_3()
        {
            CurrentStep = TutorialStep.Step4_3;
            GUIManager.HidePopup();
            // Sets the displayed bar value directly; GameManager.PlayerData.power is not changed.
            GUIManager.powerBar.UpdateBarValue(65);
            tutorialPanel.SetActive(true);
            UpdateMessagePopup("Claiming areas", "Well done, this area belongs to us now!");
            InitNextStep(true, InitStep4_4);
        }

        private void InitStep4_4()
        {
            CurrentStep = TutorialStep.Step4_4;
            UpdateMessagePopup("Claiming areas", "Claiming an area drains Hacking Power. \nHacking Power is going to be necessary to perform actions. It can be recovered by resting.");
            InitNextStep(true, InitStep5_1);
        }

        private void InitStep5_1()
        {
            CurrentStep = TutorialStep.Step5_1;
            // First() throws if AreaWithPOI has no POIs, so the map data must give that area at
            // least one. CanClickOnPOI accepts only this same POI.
            MoveToAreaWithPOI();
            GeoLocation poiGeoLocation = Game.GetAreaPOIs(AreaWithPOI).First().geoLocation;
            Vector3 poiPos = Game.GetUnityPosition(poiGeoLocation);
            arrow.transform.SetXYZ(poiPos.x + 0.3f, poiPos.y - 0.8f, poiPos.z);
            arrow.StartAnimation();
            UpdateMessagePopup("Harvesting", "All areas and some structures produce resources. You can harvest these resources to be stored.\n\nTap on this structure.");
            AllowMapClicks = true;
            InitNextStep(false, InitStep5_2);
        }

        /// <summary>
        /// Reached from NotifyOnPOIClicked. CanHarvest is true only here, and NotifyPOIHarvested is
        /// the only path on to InitStep5_3.
        /// </summary>
        private void InitStep5_2()
        {
            CurrentStep = TutorialStep.Step5_2;
            arrow.StopAnimation();
            tutorialPanel.SetActive(false);
            AllowMapClicks = true;
            InitNextStep(false, InitStep5_3);
        }

        private void InitStep5_3()
        {
            CurrentStep = TutorialStep.Step5_3;
            GUIManager.HidePopup();
            tutorialPanel.SetActive(true);
            UpdateMessagePopup("Harvesting", "Well done! In actual game play, every player can harvest areas and POIs controlled by their faction. New resources will be produced over time.");
            // Passes over step 6 to the raid steps.
            InitNextStep(true, InitStep7_1);
        }

        private void InitStep7_1()
        {
            CurrentStep = TutorialStep.Step7_1;
            MoveToPlayerArea();

            // Gives the raider the opposite faction: an Evolved player sees a Human raider, and a
            // player of any other faction sees an Evolved one.
            if (GameManager.PlayerData.Faction == Faction.Evolved)
            {
                enemyRaider.Init(new PlayerData() { Faction = Faction.Human });
            }
            else
            {
                enemyRaider.Init(new PlayerData() { Faction = Faction.Evolved });
            }
            enemyRaider.gameObject.SetActive(true);

            Vector3 pos = Game.GetUnityPosition(PlayerArea) + AreaOffset;

            // Marks the player's own area as being raided; InitStep7_2 then asks the player to tap
            // it.
            Game.UpdateRaidData(PlayerArea, new RaidData() { isBeingRaided = true });
            UpdateMessagePopup("Blocking a Raid", "An enemy is raiding one of our areas!");
            InitNextStep(true, InitStep7_2);
        }

        /// <summary>
        /// An area tap at Step7_2 leads to InitStep7_3, which hides the panel. CanStopRaid is true
        /// there, and NotifyRaidStopped moves on to InitStep7_4.
        /// </summary>
        private void InitStep7_2()
        {
            CurrentStep = TutorialStep.Step7_2;
            GUIManager.HidePopup();
            arrow.StopAnimation();
            UpdateMessagePopup("Blocking a Raid", "You can block the raid, retrieving all the stolen resources!\nTap on the area under attack.");
            InitNextStep(false, InitStep7_3);
        }

        private void InitStep7_3()
        {
            CurrentStep = TutorialStep.Step7_3;
            tutorialPanel.SetActive(false);
            InitNextStep(false, InitStep7_4);
        }

        private void InitStep7_4()
        {
            CurrentStep = TutorialStep.Step7_4;
            GUIManager.HidePopup();
            tutorialPanel.SetActive(true);
            UpdateMessagePopup("Blocking a Raid", "Good job! You blocked the raid.");
            InitNextStep(true, InitStep8_1);
        }

        /// <summary>
        /// GetEnemyArea picks the area that InitAreas claimed for the opposite faction. Tapping it
        /// reaches InitStep8_2, where CanRaid becomes true and NotifyRaided leads to InitStep8_3.
        /// </summary>
        private void InitStep8_1()
        {
            CurrentStep = TutorialStep.Step8_1;
            MoveToEnemyArea();
            enemyRaider.gameObject.SetActive(false);

            Vector3 pos = Game.GetUnityPosition(GetEnemyArea()) + AreaOffset;
            arrow.transform.SetXYZ(pos.x + 0.3f, pos.y - 0.25f, pos.z);
            arrow.StartAnimation();
            AllowMapClicks = true;
            UpdateMessagePopup("Raiding", "Let’s give them a taste of their own medicine.\n\nTap on this enemy area.");
            InitNextStep(false, InitStep8_2);
        }

        private void InitStep8_2()
        {
            CurrentStep = TutorialStep.Step8_2;
            arrow.StopAnimation();
            AllowMapClicks = false;
            tutorialPanel.SetActive(false);
            InitNextStep(false, InitStep8_3);
        }

        private void InitStep8_3()
        {
            CurrentStep = TutorialStep.Step8_3;
            GUIManager.HidePopup();
            // Sets the displayed bar directly, as in InitStep4_3, without touching
            // PlayerData.power.
            GUIManager.powerBar.UpdateBarValue(35);
            tutorialPanel.SetActive(true);
            UpdateMessagePopup("Raiding", "In full version game play, raiding will take time. The longer you stick around, the more resources you will get.");
            InitNextStep(true, InitStep9_1);
        }

        private void InitStep9_1()
        {
            // Both closing steps report Step9, so every step check treats them alike.
            CurrentStep = TutorialStep.Step9;
            UpdateMessagePopup("Conquering", "Basic Training is complete. \n\nYou are now ready for a real battlefield!");
            InitNextStep(true, InitStep9_2);
        }

        private void InitStep9_2()
        {
            CurrentStep = TutorialStep.Step9;
            UpdateMessagePopup("Conquering", "Keep training with DrasaNia Beta. Soon enough, you will learn how to conquer enemy areas and engage in epic duels. \nWatch this!");
            InitNextStep(true, WatchVideo);
        }

        /// <summary>
        /// Ends the step chain: hides all tutorial UI and hands CloseTutorial to the video manager,
        /// whose StopVideo invokes it.
        /// </summary>
        private void WatchVideo()
        {
            GUIManager.HideHud();
            tutorialPanel.SetActive(false);
            otherPlayersRoot.gameObject.SetActive(false);
            GUIManager.HideMessage();
            GUIManager.gameInfoPopupBoxes.gameObject.SetActive(false);
            GUIManager.HidePopup();
            GUIManager.videoManager.PlayTutorialVideo(CloseTutorial);
        }

        public void Update()
        {
            // The Space key goes through EnableNextStep, which hides the button and blocks map
            // taps but does not advance the step.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                EnableNextStep();
            }
        }

        public void UpdateMessagePopup(string title, string body)
        {
            titleLabel.text = title;
            bodyLabel.text = body;
        }

        public void ShowPlayers()
        {
            playerRoot.SetActive(true);
            // Indexes playerPointers by position in playerData, so playerPointers needs at least
            // as many entries as playerData (three by default), or the loop throws.
            for (int i = 0; i < playerData.Count; i++)
            {
                playerPointers[i].Init(playerData[i]);
            }
        }

        public void HidePlayers()
        {
            playerRoot.SetActive(false);
        }

        public bool CanClickOnMap()
        {
            // Lists the same steps as NotifiyOnAreaClick, so a tap allowed here is the tap that
            // advances the tutorial.
            return CurrentStep == TutorialStep.Step4_1
                || CurrentStep == TutorialStep.Step6_1
                || CurrentStep == TutorialStep.Step7_2
                || CurrentStep == TutorialStep.Step8_1;
        }

        public bool CanClickOnPlayer()
        {
            return CurrentStep == TutorialStep.Step3_1;
        }

        public bool CanDimissDialog()
        {
            return CurrentStep == TutorialStep.Step3_2
                || CurrentStep == TutorialStep.Step4_3
                || CurrentStep == TutorialStep.Step5_1
                || CurrentStep == TutorialStep.Step5_3
                || CurrentStep == TutorialStep.Step6_1
                || CurrentStep == TutorialStep.Step6_3
                || CurrentStep == TutorialStep.Step7_4
                || CurrentStep == TutorialStep.Step8_1;
        }

        public bool CanClickOnPOI(string id)
        {
            // Requires both the step and the id of the first POI in AreaWithPOI, the same POI
            // InitStep5_1 points the arrow at.
            return CurrentStep == TutorialStep.Step5_1
                && id == Game.GetAreaPOIs(AreaWithPOI).First().id;
        }

        public bool CanClaim()
        {
            return CurrentStep == TutorialStep.Step4_2;
        }

        public bool CanHarvest()
        {
            return CurrentStep == TutorialStep.Step5_2;
        }

        public bool CanRaid()
        {
            return CurrentStep == TutorialStep.Step8_2;
        }

        /// <summary>
        /// Each Notify method checks its own step before advancing, so stray or repeated
        /// notifications at other steps are ignored.
        /// </summary>
        public void NotifyPOIHarvested()
        {
            if (CurrentStep == TutorialStep.Step5_2)
            {
                GotoNextStep();
            }
        }

        public void NotifyOnPOIClicked()
        {
            if(CurrentStep == TutorialStep.Step5_1)
            {
                GotoNextStep();
            }
        }

        public void NotifiyOnAreaClick()
        {
            if(CurrentStep == TutorialStep.Step4_1
                || CurrentStep == TutorialStep.Step6_1
                || CurrentStep == TutorialStep.Step7_2
                || CurrentStep == TutorialStep.Step8_1)
            {
                GotoNextStep();
            }
        }

        public void NotifyAreaClaimed()
        {
            if(CurrentStep == TutorialStep.Step4_2)
            {
                GotoNextStep();
            }
        }

        public bool CanClickOnTransferToBase()
        {
            return CurrentStep == TutorialStep.Step6_2;
        }

        public void NotifyResourcesTransferedToBase()
        {
            if(CurrentStep == TutorialStep.Step6_2)
            {
                GotoNextStep();
            }
        }

        public void NotifyRaided()
        {
            if (CurrentStep == TutorialStep.Step8_2)
            {
                GotoNextStep();
            }
        }

        public void NotifyRaidStopped()
        {
            if (CurrentStep == TutorialStep.Step7_3)
            {
                GotoNextStep();
            }
        }

        public bool CanStopRaid()
        {
            return CurrentStep == TutorialStep.Step7_3;
        }

        /// <summary>
        /// Only hides the button and blocks map taps; nextAction stays set, so a later Notify call
        /// can still advance.
        /// </summary>
        public void EnableNextStep()
        {
            AllowMapClicks = false;
            buttonNext.gameObject.SetActive(false);
        }

        public void GotoNextStep()
        {
            // Invokes nextAction with no null check, so it must only be called while a step has
            // registered one.
            nextAction();
        }

        public void CloseTutorial()
        {
            StartCoroutine(CloseTutorialCoroutine());
        }

        public IEnumerator CloseTutorialCoroutine()
        {
            // GameStarted is cleared first, then the map navigation and the map are reset one
            // after the other, each awaited before the UI is torn down.
            Game.GameStarted = false;
            yield return StartCoroutine(GameManager.mapNav.Reset(false, GeoLocation.UnusedMarker));
            yield return StartCoroutine(Game.Map.Reset(() => { return; }));

            arrow.StopAnimation();
            GUIManager.HideHud();
            tutorialPanel.SetActive(false);
            otherPlayersRoot.gameObject.SetActive(false);
            GUIManager.HideMessage();
            GUIManager.gameInfoPopupBoxes.gameObject.SetActive(false);
            GUIManager.HidePopup();
            // Puts back the resource values saved in Init before the mode returns to menus.
            RestoreResources();
            GameManager.GameMode = GameMode.Menus;
            GUIManager.ShowSignup(string.Empty);
            playerRoot.transform.SetXZ(0, 0);
            // Done last because deactivating this GameObject stops the coroutines running on this
            // behaviour, including this one.
            this.gameObject.SetActive(false);
        }

        private void RestoreResources()
        {
            GameManager.PlayerData.totalCoins = savedTotalCoins;
            GameManager.PlayerData.totalEnergy = savedTotalEnergy;
            GameManager.PlayerData.carriedCoins = savedCarriedCoins;
            GameManager.PlayerData.carriedEnergy = savedCarriedEnergy;

            Console.Log(ConsoleMessageType.Game, GameManager.PlayerData.totalCoins.ToString());
            Console.Log(ConsoleMessageType.Game, GameManager.PlayerData.totalEnergy.ToString());
        }

        private void MoveToPlayerArea()
        {
            Vector3 nexPos = Game.GetUnityPosition(PlayerArea);
            StartCoroutine(Move(playerRoot.transform.position, nexPos));
        }

        /// <summary>
        /// Moves playerRoot at 5 units per second. For a 2-unit distance, totalTime is 0.4 s, and
        /// each frame lerps by elapsed time over that. Only x and z are passed, so the root keeps
        /// its height. A zero distance gives totalTime 0 and skips the loop.
        /// </summary>
        public IEnumerator Move(Vector3 fromPosition, Vector3 toPosition)
        {
            float velocity = 5f;
            float totalTime = (toPosition - fromPosition).magnitude / velocity;
            float time = 0f;
            while (time < totalTime)
            {
                float fraction = time / totalTime;
                Vector3 position = Vector3.Lerp(fromPosition, toPosition, fraction);
                playerRoot.transform.SetXZ(position.x, position.z);
                time += Time.deltaTime;
                yield return null;
            }
            // Final snap lands exactly on the target, because the fraction used inside the loop
            // stays below 1.
            playerRoot.transform.SetXZ(toPosition.x, toPosition.z);
        }

        /// <summary>
        /// For an Evolved player, returns AnotherArea1, which InitAreas gives to playerData[0]
        /// (Human). For any other faction, returns AnotherArea2, owned by playerData[1] (Evolved).
        /// </summary>
        public string GetEnemyArea()
        {
            if (GameManager.PlayerData.Faction == Faction.Evolved)
            {
                return AnotherArea1;
            }
            
            return AnotherArea2;
        }

        private void MoveToEnemyArea()
        {
            string enemyArea = GetEnemyArea();
            Vector3 nexPos = Game.GetUnityPosition(enemyArea);
            StartCoroutine(Move(playerRoot.transform.position, nexPos));
        }

        private void MoveToAreaWithPOI()
        {
            Vector3 nexPos = Game.GetUnityPosition(AreaWithPOI);
            StartCoroutine(Move(playerRoot.transform.position, nexPos));
        }

        public void NotifyClickedOnPlayer()
        {
            if (CurrentStep == TutorialStep.Step3_1)
            {
                GotoNextStep();
            }
        }

        public void NotifyDialogDismissed()
        {
            if (CurrentStep == TutorialStep.Step3_2)
            {
                GotoNextStep();
            }
        }

        /// <summary>
        /// AreaWithPOI and AreaWithBank go to the scripted player of the player's own faction
        /// (entry 0 for Human, entry 1 otherwise), so the POI harvested in step 5 is friendly; the
        /// other three owners are fixed. It runs from InitStep2_1, after Init has cleared claimed
        /// areas.
        /// </summary>
        public void InitAreas()
        {
            bool isHuman = GameManager.PlayerData.Faction == Faction.Human;
            
            Game.Claim(AreaWithPOI, playerData[isHuman ? 0 : 1]);
            Game.Claim(AreaWithBank, playerData[isHuman ? 0 : 1]);
            Game.Claim(AnotherArea1, playerData[0]);
            Game.Claim(AnotherArea2, playerData[1]);
            Game.Claim(AnotherArea3, playerData[2]);
        }

        /// <summary>
        /// A second way out of Step4_2, alongside NotifyAreaClaimed.
        /// </summary>
        public void NotifyMessageDismissed()
        {
            if(CurrentStep == TutorialStep.Step4_2)
            {
                GotoNextStep();
            }
        }

        public bool CanShowInfo()
        {
            // Info display is refused at every step.
            return false;
        }
    }
}
