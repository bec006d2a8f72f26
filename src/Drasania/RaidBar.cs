/*
 * Drives the on-screen raid countdown. Init adds up the loot in an area and its buildings and
 * turns it into a duration, capped by the player's free carry space. It then shows the bar and
 * starts a coroutine that reports the raid to the server every 30 seconds. Update counts down
 * while the player stays in the area and otherwise runs a 10-second grace period. When either
 * timer runs out it calls DeInit, which hides the bar, runs the end callback and stops the
 * reporting. On resume the raid is refreshed from the server and closed without the callback if it
 * is over.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DrasaNia
{
    public class RaidBar : GameBehaviour
    {
        public UI2DSprite backgroundBarSprite;
        public UILabel raidLabel;
        public int minBarWidth, maxBarWidth;

        private float startTime;
        private float currentTime;
        private Action endAction;
        private int minutes;
        private string seconds;
        private Area areaUnderRaid;

        private float playerOutSince = 0;

        private IEnumerator tickRoutine;

        private RaidData raidDataMain;

        public void Init(Area area, RaidData raidData, Action endActionLocal = null)
        {
            // Here the local energy gathers coin amounts and the local coin gathers energy
            // amounts; the rate math below pairs energy with coinRate accordingly.
            int energy = area.coins;
            int coin = area.energy;

            foreach (var structure in area.PointsOfInterest)
            {
                bool isBank = false;
                // This is an exact type check, so subclasses of PointOfInterestData are not
                // treated as banks.
                if (structure.GetType() == typeof(PointOfInterestData))
                {
                    PointOfInterestData poi = (PointOfInterestData) structure;
                    if (poi.category == PointOfInterestCategory.Bank)
                        isBank = true;
                }
                if (isBank)
                {
                    // A bank adds what its account holders hold, found in Game.BankDetails by
                    // building id, instead of the building's own amounts.
                    var bankDetail = Game.BankDetails[structure.id];
                    foreach (var accountHolder in bankDetail.accountHolders)
                    {
                        energy += accountHolder.coin;
                        coin += accountHolder.energy;
                    }
                }
                else
                {
                    energy += structure.coins;
                    coin += structure.energy;
                }
            }

            // Takes the smaller of the loot on offer and the free carry space, each turned into
            // minutes by the rate. Example: 250 coins at coinRate 25 with 100 free carry space
            // gives min(10, 4) = 4.
            var minutesToSpendByCoin = Math.Min(
                energy/raidData.coinRate,
                (GameManager.PlayerData.coinsCarryLimit - GameManager.PlayerData.carriedCoins)/raidData.coinRate
                );
            var minutesToSpendByEnergy = Math.Min(
                coin/raidData.energyRate,
                (GameManager.PlayerData.energyCarryLimit - GameManager.PlayerData.carriedEnergy)/raidData.energyRate
                );

            // Takes the longer of the two, so the raid runs until whichever resource takes longer
            // is exhausted or filled.
            var minutesToSpend = Math.Max(minutesToSpendByCoin, minutesToSpendByEnergy);



            raidDataMain = raidData;
            areaUnderRaid = area;
            // Both timers start at the duration in seconds; startTime stays fixed as the reference
            // for a full-width bar.
            currentTime = startTime = minutesToSpend*60;
            endAction = endActionLocal;
            gameObject.SetActive(true);

            // The enumerator is kept so that DeInit can stop this exact coroutine.
            tickRoutine = tickRaid();
            StartCoroutine(tickRoutine);

        }

        private IEnumerator tickRaid()
        {
            while (true)
            {
                // Reports the raid at once, then every 30 seconds until the coroutine is stopped.
                WWWManager.TickRaid(raidDataMain);
                yield return new WaitForSeconds(30);
            }
        }

        public void DeInit(bool callAction = true)
        {
            // Hides the bar first; callAction false ends the raid without the callback, as the
            // pause handler does.
            gameObject.SetActive(false);

            if (endAction != null)
            {
                if (callAction)
                    endAction();
            }

            StopCoroutine(tickRoutine);

        }

        public void Update()
        {
            // The countdown keeps draining even while the player is outside the area.
            currentTime -= Time.deltaTime;

            if (!Game.IsPlayerInArea(areaUnderRaid))
            {
                updateErrorMsg();
            }
            else
            {
                // Coming back resets the grace period, so the leave warning shows again on the
                // next exit.
                playerOutSince = 0;
                updateETA();
            }

            
        }

        private void updateErrorMsg()
        {
            // The notification fires only on the first frame out of the area, while playerOutSince
            // is still zero.
            if (playerOutSince == 0)
                GUIManager.ShowNotification("You are leaving the area. Your raid will end in 10 seconds.");

            raidLabel.text = String.Format("{0}s", (int)(10 - playerOutSince));

            playerOutSince += Time.deltaTime;
            // The bar shrinks as the grace period runs. With min 20 and max 200, halfway (5 s)
            // gives 200 - round(110) = 90.
            backgroundBarSprite.width = maxBarWidth - Mathf.RoundToInt(Mathf.Lerp(minBarWidth, maxBarWidth, playerOutSince / 10));
            if (playerOutSince > 10)
            {
                GUIManager.ShowNotification("Stopping the raid.");
                DeInit();
            }
        }

        private void updateETA()
        {
            if (currentTime <= 0)
            {
                DeInit();
                return;
            }

            // The clamp keeps the bar ratio within 0..1.
            currentTime = Mathf.Clamp(currentTime, 0, startTime);
            backgroundBarSprite.width = Mathf.RoundToInt(Mathf.Lerp(minBarWidth, maxBarWidth, currentTime / startTime));
            // Truncated rather than rounded, so 90 seconds shows as 1:30.
            minutes = Mathf.FloorToInt(currentTime / 60);



            // Pads single-digit seconds. Example: 125.3 s gives 2 minutes and round(5.3) = 5,
            // shown as "2:05".
            if (Mathf.RoundToInt(currentTime % 60) < 10)
                seconds = "0" + Mathf.RoundToInt(currentTime % 60).ToString();
            else
                seconds = Mathf.RoundToInt(currentTime % 60).ToString();

            raidLabel.text = minutes + ":" + seconds;
        }

        private void OnApplicationPause(bool isPaused)
        {
            // Acts only on resume; the fresh server state replaces the stored raid data in every
            // case.
            if (!isPaused)
            {
                WWWManager.RefreshRaid(raidDataMain.id, (raidData) => 
                {
                    raidDataMain = raidData;

                    if (!raidData.isBeingRaided)
                    {
                        // Ends without the end callback, because the server reports that the raid
                        // is already over.
                        DeInit(false);

                        // A finished raid's rate fields hold its looted totals (RaidData.FromJson).
                        string message = String.Format("You earned {0} coins and {1} energy from your last raid",
                            raidData.coinRate, raidData.energyRate);
                        GUIManager.ShowMessage(message, Game.DoNothing);

                    }
                        
                });
            }
        }
    }
}
