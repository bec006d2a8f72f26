/*
 * Manages the game's PubNub realtime traffic: chat on three nested channels, per-territory raid
 * and tracking channels, area and bank owner channels, and push-notification registration. Init
 * must run first, since it builds the PubNub client every subscribe, unsubscribe and history call
 * uses. SubScribeToTrackingChannels starts one callback chain: tracking channels, then raid
 * channels, then national, regional and local chat, each history load triggering the next
 * subscription until the local history sets isChatSubscribed. Publishing and push registration do
 * not use the client; they build REST URLs and send them through a Unity WWW coroutine. Incoming
 * raid-channel JSON is dispatched by activity type to game updates.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Text;
using DrasaNia.Utilities;
using System.Collections.Generic;
using System.Linq;
using PubNubMessaging.Core;
using SimpleJSON;
using Facebook.Unity;
using VoxelBusters.NativePlugins;
using UniRx;

namespace DrasaNia
{
	/// <summary>
	/// Must be attached to an active object, because web requests run as coroutines started by
	/// MakeWWWCall.
	/// </summary>
	public class PubnubManager : GameBehaviour
	{
        const string TestChannel = "TestChannel";

        /// <summary>
        /// Push-registration template: subscribe key, device token, channel to add, and push type.
        /// </summary>
        const string PubnubSubscribeURL = "http://pubsub.pubnub.com/v1/push/sub-key/{0}/devices/{1}?add={2}&type={3}";
        /// <summary>
        /// Publish template: publish key, subscribe key, channel, then the URI-encoded message as
        /// the final path segment.
        /// </summary>
        const string PubnubPublishURL = "http://pubsub.pubnub.com/publish/{0}/{1}/0/{2}/0/{3}";

        /// <summary>
        /// Used only to log the history request; the history itself comes from the client's
        /// DetailedHistory call.
        /// </summary>
        const string PubnubHistoryURL = "http://pubsub.pubnub.com/history/{0}/{1}/0/{2}";

        public string pubnubPublishKey;
        public string pubnubSubscribeKey;
        public LoggingMethod.Level logLevel;

        /// <summary>
        /// Set by SetChatChannels, which must run before the chat subscriptions, or they subscribe
        /// with null names.
        /// </summary>
        public string LocalChannel { get; private set; }
        public string RegionalChannel { get; private set; }
        public string NationalChannel { get; private set; }

        /// <summary>
        /// Set by SetAreaOwnerChannel and used by both the area-owner subscription and publish.
        /// </summary>
        string areaOwnerChannel;
        string bankOwnerChannel;

        /// <summary>
        /// Hold territory IDs, not channel names; channel names are rebuilt by the prefix functions
        /// when subscribing or unsubscribing.
        /// </summary>
        HashSet<string> raidChannels;
        HashSet<string> trackingChannels;

        /// <summary>
        /// Becomes true only when the local chat history has loaded, the last step of the chat
        /// chain, and stops SubscribeToNationalChannel from restarting that chain.
        /// </summary>
        bool isChatSubscribed;

        Pubnub pubnub;

        /// <summary>
        /// Creates the client with the player's ID as session UUID, clears the channel sets and
        /// asks the native plugin to register for push, whose callback adds the owner channels.
        /// </summary>
        public void Init()
        {
            pubnub = new Pubnub(pubnubPublishKey, pubnubSubscribeKey)
            {
                SessionUUID = GameManager.PlayerData.ID,
                PubnubLogLevel =  LoggingMethod.Level.Off,
                EnableResumeOnReconnect = true
            };

            isChatSubscribed = false;

            raidChannels = new HashSet<string>();
            trackingChannels = new HashSet<string>();

            // The handler is attached before the register call so the registration result is not
            // missed.
            NotificationService.DidFinishRegisterForRemoteNotificationEvent += OnRegisterForRemoteNotifications;
            NPBinding.NotificationService.RegisterForRemoteNotifications();
        }

        #region MessageReceived

        /// <summary>
        /// Second step of the chat chain: fills the national panel, then moves on to the regional
        /// channel.
        /// </summary>
        void UpdateNationalChatHistory(List<ChatMessageData> chatmessageDatas)
        {
            try
            {
                Console.Log(ConsoleMessageType.Pubnub, "UpdateNationalChatHistory" + chatmessageDatas.Count);
                GUIManager.chatPanel.chatAreaController.UpdateChatHistory(GUIManager.chatPanel.chatAreaController.nationalGridArea, chatmessageDatas);
                // Inside the try, so if the panel update throws, the regional and local steps
                // never run.
                SubscribeToRegionalChannel();
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "NATIONAL CHAT HISTORY:" + e.Message);
            }
        }

        /// <summary>
        /// Fills the regional panel, then subscribes to the local channel.
        /// </summary>
        void UpdateRegionalChatHistory(List<ChatMessageData> chatmessageDatas)
        {
            try
            {
                Console.Log(ConsoleMessageType.Pubnub, "UpdateRegionalChatHistory");
                GUIManager.chatPanel.chatAreaController.UpdateChatHistory(GUIManager.chatPanel.chatAreaController.regionalGridArea, chatmessageDatas);
                SubscribeToLocalChannel();
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "REGION CHAT HISTORY:" + e.Message);
            }

        }

        /// <summary>
        /// Final step of the chain; only here does chat count as subscribed and the loading
        /// indicator stop on success.
        /// </summary>
        void UpdateLocalChatHistory(List<ChatMessageData> chatmessageDatas)
        {
            try
            {
                Console.Log(ConsoleMessageType.Pubnub, "UpdateLocalChatHistory");
                GUIManager.chatPanel.chatAreaController.UpdateChatHistory(GUIManager.chatPanel.chatAreaController.localGridArea, chatmessageDatas);

                isChatSubscribed = true;

                GUIManager.LoadingManager.StopChatLoading();
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "LOCAL CHAT HISTORY:" + e.Message);
            }
        }

        /// <summary>
        /// Live-message handlers, one per chat tier; each appends a single parsed message to its
        /// own grid area and logs failures.
        /// </summary>
        void UpdateNationalChatMessage(ChatMessageData chatMessageData)
        {
            try
            {
                GUIManager.chatPanel.chatAreaController.UpdateChatMessage(GUIManager.chatPanel.chatAreaController.nationalGridArea, chatMessageData);
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "UPDATE NATIONAL CHAT MESSAGE:" + e.Message);
            }
        }

        void UpdateRegionalChatMessage(ChatMessageData chatMessageData)
        {
            try
            {
                GUIManager.chatPanel.chatAreaController.UpdateChatMessage(GUIManager.chatPanel.chatAreaController.regionalGridArea, chatMessageData);
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "UPDATE REGION CHAT MESSAGE:" + e.Message);
            }
        }

        void UpdateLocalChatMessage(ChatMessageData chatMessageData)
        {
            try
            {
                GUIManager.chatPanel.chatAreaController.UpdateChatMessage(GUIManager.chatPanel.chatAreaController.localGridArea, chatMessageData);
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "UPDATE LOCAL CHAT MESSAGE:" + e.Message);
            }
        }

        /// <summary>
        /// Registers the device token for push on the owner channel of every area the player has
        /// claimed and of every bank holding the player's money; one failure ends the loop for the
        /// rest.
        /// </summary>
        public void RegisterAreaAndBankChannels(string deviceToken, string type)
        {
            try
            {
                foreach (var areaId in GameManager.ClaimedAreaIDs)
                {
                    RegisterPubnubNotificationChannel(deviceToken, AreaOwnerChannelFromAreaID(areaId), type);
                }

                foreach (var bankdata in GameManager.BanksWithPlayerMoney)
                {
                    // The bank data ID goes through the area-style channel builder, giving
                    // "bank_owner_" plus that ID.
                    RegisterPubnubNotificationChannel(deviceToken, BankOwnerChannelFromAreaID(bankdata.id), type);
                }
            }
            catch (Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "REGISTERING AREA AND BANK CHANNELS :" + e.Message);
            }
            
        }

        /// <summary>
        /// Sends the push-registration REST request for one channel; the outcome is only logged.
        /// </summary>
        public void RegisterPubnubNotificationChannel(string deviceToken, string channel, string type)
        {

            var url = string.Format(PubnubSubscribeURL, pubnubSubscribeKey, deviceToken, channel, type);

            MakeWWWCall(url, (res) => {
                Console.Log(ConsoleMessageType.Notifications, "Subscribed to chanel: " + res);
            }, (err) => {
                Console.LogError(ConsoleMessageType.PubnubExceptions, "Could not subscribe to channel " + err);
            });

        }

        /// <summary>
        /// Push-registration callback from the native plugin; both arguments are logged whatever
        /// the outcome.
        /// </summary>
        void OnRegisterForRemoteNotifications(string deviceToken, string error)
        {
            try
            {
                Console.Log(ConsoleMessageType.Notifications, "Error while registering for notifications" + error);
                Console.Log(ConsoleMessageType.Notifications, "DeviceID while registering" + deviceToken);
                var type = string.Empty;
                // The push type is fixed to "gcm", so the following check always passes and the
                // owner channels are always registered.
                type = "gcm";

                if (!string.IsNullOrEmpty(type))
                {
                    RegisterAreaAndBankChannels(deviceToken, type);

                }
            }
            catch (Exception e)
            {
                Console.LogError(ConsoleMessageType.PubnubExceptions, "OnRegisterForRemoteNotifications EXCEPTION: " + e.Message);
            }
        }

        /// <summary>
        /// Example: area ID "X1" gives "area_owner_X1", the same format SetAreaOwnerChannel builds.
        /// </summary>
        string AreaOwnerChannelFromAreaID(string id)
        {
            return "area_owner_" + id;
        }

        string BankOwnerChannelFromAreaID(string id)
        {
            return "bank_owner_" + id;
        }

        #endregion

        #region Subscribe

        /// <summary>
        /// Second link of the chain: after raid channels settle, it moves on to national chat.
        /// </summary>
        public void SubScribeToRaidChannels()
        {
            // The returned set replaces the field, so the next call diffs against the territories
            // subscribed now.
            raidChannels = SubScribeToTerritoryChannels(raidChannels, RaidChannelFromTerritory, OnExternalAreaActivity, SubscribeToNationalChannel);
        }

        /// <summary>
        /// Entry point of the chain: tracking updates go to UpdatePlayerData, and completion moves
        /// on to the raid channels.
        /// </summary>
        public void SubScribeToTrackingChannels()
        {
            trackingChannels = SubScribeToTerritoryChannels(trackingChannels, TrackingChannelFromTerritory, UpdatePlayerData, SubScribeToRaidChannels);
        }

        /// <summary>
        /// Works out which territories the current grid covers, subscribes to all of their channels
        /// in one call, unsubscribes from territories that left the grid, then calls onDone.
        /// Example: previous set {T1, T2}, grid areas in T1 and T3 give current {T1, T3} and
        /// leftover {T2}; it subscribes to both current channels and unsubscribes T2's. onDone is
        /// also passed as the error callback, so the chain goes on after a failed subscribe.
        /// </summary>
        public HashSet<string> SubScribeToTerritoryChannels(HashSet<string> channels, Func<string, string> territoryIDToChannel, Action<string> onMessageReceived, Action onDone)
        {
            // Not a copy: removals below change the caller's set, which afterwards holds only the
            // territories to drop.
            var oldChannels = channels;

            var currentTerritories = new HashSet<string>();
            foreach (Area area in GameBehaviour.Game.GameGrid.Areas)
            {
                var territoryId = GetTerritoryIdFromAreaId(area.id);
                // A territory seen in the previous set moves to the current set at once, and its
                // later areas match the check below.
                if (oldChannels.Contains(territoryId))
                {
                    currentTerritories.Add(territoryId);
                    oldChannels.Remove(territoryId);
                    continue;
                }

                // Several areas share a territory; the set keeps each territory once.
                if (currentTerritories.Contains(territoryId))
                {
                    continue;
                }

                var channelName = territoryIDToChannel(territoryId);
                currentTerritories.Add(territoryId);
            }

            // Every current territory is subscribed, not only new ones, so repeating a
            // subscription must be tolerated; DisplayErrorMessage logs the client's status 112
            // with an "Already subscribed" warning.
            var newChannelNames = currentTerritories.Select(territoryIDToChannel).ToCommaSeparateList();
            var oldChannelNames = oldChannels.Select(territoryIDToChannel).ToCommaSeparateList();

            SubscribeToChannel(newChannelNames, onMessageReceived, s =>
                {
                    Display("Sucess: " + s);
                    // With nothing to drop, onDone runs right after the subscribe succeeds;
                    // otherwise it runs from the unsubscribe callback.
                    if (string.IsNullOrEmpty(oldChannelNames))
                    {
                        onDone();
                    }
                    else
                    {
                        UnsubscribeFromChannel(oldChannelNames, s1 =>
                        {
                            onDone();
                        });
                    }
                }, onDone);

            return currentTerritories;
        }


        /// <summary>
        /// Territory IDs are area IDs minus their last three characters.
        /// </summary>
        public static string GetTerritoryIdFromAreaId(string areaId)
        {
            return GetTerritoryIdFromAreaId(areaId, 3);
        }

        /// <summary>
        /// Example: "ABCDE12345" with 3 gives "ABCDE12". An ID of exactly charsToChopOff characters
        /// gives an empty string, and a shorter one makes string.Remove throw.
        /// </summary>
        public static string GetTerritoryIdFromAreaId(string areaId, int charsToChopOff)
        {
            return areaId.Remove(areaId.Length - charsToChopOff);
        }

        /// <summary>
        /// Builds nested names: national "a", regional "b", local "c" give "chat_a", "chat_a_b" and
        /// "chat_a_b_c".
        /// </summary>
        public void SetChatChannels(string localChannel, string regionalChannel, string nationalChannel)
        {
            NationalChannel = string.Format("chat_{0}", nationalChannel);
            RegionalChannel = string.Format("{0}_{1}", NationalChannel, regionalChannel);
            LocalChannel = string.Format("{0}_{1}", RegionalChannel, localChannel);
        }

        public void SetAreaOwnerChannel(string areaid)
        {
            areaOwnerChannel = string.Format("area_owner_{0}", areaid);
        }

        public void SetBankOwnerChannel(string areaId)
        {
            bankOwnerChannel = string.Format("bank_owner_{0}", areaId);
        }

        string RaidChannelFromTerritory(string territoryId)
        {
            return string.Format("area_{0}", territoryId);
        }

        string TrackingChannelFromTerritory(string territoryId)
        {
            return string.Format("track_{0}", territoryId);
        }

        /// <summary>
        /// Debug subscription that only logs what arrives.
        /// </summary>
        public void SuscribeToTestChannel()
        {
            SubscribeToChannel(TestChannel, m =>
            {
                Display(string.Format("Message received in {0} - msg: {1}", TestChannel, m));
            }, DoNothing);
        }

        /// <summary>
        /// Last subscription in the chain; on connect it loads the local history, which completes
        /// the chain, and on error it stops the loading indicator.
        /// </summary>
        public void SubscribeToLocalChannel()
        {
            SubscribeToChatChannel(LocalChannel, UpdateLocalChatMessage, s =>
            {
                GetHistory(LocalChannel, UpdateLocalChatHistory);
                Console.Log(ConsoleMessageType.Pubnub, s);
            }, GUIManager.LoadingManager.StopChatLoading);
        }

        /// <summary>
        /// On connect it loads regional history, whose handler subscribes to the local channel.
        /// </summary>
        public void SubscribeToRegionalChannel()
        {
            SubscribeToChatChannel(RegionalChannel, UpdateRegionalChatMessage, s =>
            {

                Console.Log(ConsoleMessageType.Pubnub, s);
                GetHistory(RegionalChannel, UpdateRegionalChatHistory);
            }, GUIManager.LoadingManager.StopChatLoading);

        }

        /// <summary>
        /// Starts the chat part of the chain; returns at once once chat is fully loaded, so
        /// repeated territory refreshes don't reload chat.
        /// </summary>
        public void SubscribeToNationalChannel()
        {
            if(isChatSubscribed)
            {
                return;
            }

            // Shown until UpdateLocalChatHistory finishes, or until any chat subscription in the
            // chain fails.
            GUIManager.LoadingManager.StartChatLoading();

            SubscribeToChatChannel(NationalChannel, UpdateNationalChatMessage, s =>
            {
                GetHistory(NationalChannel, UpdateNationalChatHistory);
                Console.Log(ConsoleMessageType.Pubnub, s);
            }, GUIManager.LoadingManager.StopChatLoading);

        }

        /// <summary>
        /// Needs SetAreaOwnerChannel first; the raw message string goes straight to the caller's
        /// action.
        /// </summary>
        public void SuscribeToAreaOwnerChannel(Action<string> actionOnUpdate)
        {
            SubscribeToChannel(areaOwnerChannel, actionOnUpdate, DoNothing);
        }

        #endregion


        #region Publish
        /// <summary>
        /// The publish helpers serialize their data to JSON and hand it to PublishToChannel, which
        /// skips publishing in tutorial mode.
        /// </summary>
        public void PublishToTestChannel(PubnubTestData testData)
        {
            PublishToChannel(TestChannel, testData.ToJSONString());
        }

        public void PublishToChatChannel(string chatChannel, PubnubChatData chatData)
        {

            PublishToChannel(chatChannel, chatData.ToJSONString());
        }

        public void PublishToTrackingChannel(string territoryID, PubnubTrackingData trackingData)
        {
            PublishToChannel(TrackingChannelFromTerritory(territoryID), trackingData.ToJSONString());
        }

        /// <summary>
        /// The player ID is used as the channel name as-is, without any prefix.
        /// </summary>
        public void PublishToPlayerChannel(string playerID, PubnubTrackingData trackingData)
        {
            PublishToChannel(playerID, trackingData.ToJSONString());
        }

        public void PublishToAreaOwnerChannel(PubnubAreaOwnerData areaOwnerData)
        {
            PublishToChannel(areaOwnerChannel, areaOwnerData.ToJSONString());
        }

        public void PublishToBankOwnerChannel(PubnubBankOwnerData bankOwnerData)
        {
            PublishToChannel(bankOwnerChannel, bankOwnerData.ToJSONString());
        }

        /// <summary>
        /// Sends a "claim" activity on the territory's raid channel; receivers handle it in
        /// OnExternalAreaActivity and UpdateClaimedArea.
        /// </summary>
        public void PublishAreaClaimToRaidChannel(string areaID)
        {
            JSONNode activity = new JSONClass();
            activity["userId"] = GameManager.PlayerData.ID.ToString();
            activity["areaId"] = areaID;
            // Faction is lowercased here; UpdateClaimedArea lowercases again before comparing with
            // "evolved", so either case works.
            activity["faction"] = GameManager.PlayerData.Faction.ToString().ToLower();
            activity["nickName"] = GameManager.PlayerData.nickName.ToString().ToLower();
            activity["activityType"] = "claim";
            PublishToChannel(RaidChannelFromTerritory(GetTerritoryIdFromAreaId(areaID)), activity.ToString(String.Empty));
        }

        /// <summary>
        /// The activity type is camel-cased here and matched against lowercased "updatestructure"
        /// or "updatepoi" by receivers.
        /// </summary>
        public void PublishUpgradeChannel(string areaID, string buildingID, bool isStructure)
        {
            JSONNode activity = new JSONClass();
            activity["buildingId"] = buildingID;
            if (isStructure)
            {
                activity["activityType"] = "updateStructure";
            }
            else
            {
                activity["activityType"] = "updatePoi";
            }
            PublishToChannel(RaidChannelFromTerritory(GetTerritoryIdFromAreaId(areaID)), activity.ToString(string.Empty));
        }

        /// <summary>
        /// The sender's player ID lets receivers skip structures they added themselves.
        /// </summary>
        public void PublishPlaceStructureChannel(string areaID, string buildingID, string playerID)
        {
            JSONNode activity = new JSONClass();
            activity["buildingId"] = buildingID;
            activity["areaId"] = areaID;
            activity["playerId"] = playerID;
            activity["activityType"] = "structureAdded";
            PublishToChannel(RaidChannelFromTerritory(GetTerritoryIdFromAreaId(areaID)), activity.ToString(string.Empty));
        }


        public void PublishToRaidChannel(string territoryID, PubnubRaidData raidData)
        {
            PublishToChannel(RaidChannelFromTerritory(territoryID), raidData.ToJSONString());
        }
        #endregion


        #region History

        /// <summary>
        /// Fetches up to 500 past messages of a channel and passes them, parsed, to userAction; on
        /// error it only logs, so the caller's chain does not continue.
        /// </summary>
        public void GetHistory(string channelName, Action<List<ChatMessageData>> userAction)
        {
            Display("HISTORT URL: " + (string.Format(PubnubHistoryURL, pubnubSubscribeKey, channelName, 500)));
            pubnub.DetailedHistory<string>(channelName, 500, true,
                msgs =>
                {
                    ParseChatHistory(channelName,msgs, userAction);
                },
                err => {
                    DisplayErrorMessage("DetailedHistory", err);
                });
        }

        /// <summary>
        /// Expects an array whose first item is the message object and whose second item is a
        /// timestamp; the message text stays unset when the object has no "msg" key.
        /// </summary>
        ChatMessageData ParseJsonToChatMessage(JSONNode json)
        {
            var map = json[0];
            long unixTimestamp = json[1].AsLong;

            ChatMessageData chatMessageData = new ChatMessageData()
            {
                nickName = map["nickname"].Value,
                timeToken = unixTimestamp
            };

            if (map.HasKey("msg"))
            {
                chatMessageData.message = map["msg"];
            }
            return chatMessageData;
        }

        /// <summary>
        /// Any parse or handler exception is caught and logged, so one bad message doesn't break
        /// the subscription callback.
        /// </summary>
        void ParseChatMessage(string stateChange, Action<ChatMessageData> userAction)
        {
            try
            {
                var chatmessageData = ParseJsonToChatMessage(JSON.Parse(stateChange));

                userAction(chatmessageData);
            }
            catch(Exception e)
            {
                Console.Log(ConsoleMessageType.PubnubExceptions, "ParseChat Message: " + e.Message);
            }
        }

        /// <summary>
        /// Adds the value as ticks (100 ns units) to the Unix epoch in UTC: for example 10,000,000
        /// gives one second after midnight, 1 January 1970.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var span = epoch.AddTicks(unixTime);
            return span;
        }

        /// <summary>
        /// The history payload's first item is an array of entries, each with "message" and
        /// "timetoken"; entries without "msg" are dropped, so the list may be shorter than what the
        /// server returned, or empty.
        /// </summary>
        void ParseChatHistory(string chatChannel, string stateChange, Action<List<ChatMessageData>> userAction)
        {
            try
            {
                Console.Log(ConsoleMessageType.Pubnub, "Parse history " + chatChannel);
                Console.Log(ConsoleMessageType.Pubnub, stateChange);
                var stateValues = JSON.Parse(stateChange)[0];
                var chatmessageDatas = new List<ChatMessageData>();

                for (int i = 0; i < stateValues.Count; i++)
                {
                    var message = stateValues[i]["message"];
                    var timetoken = stateValues[i]["timetoken"].AsLong;
                    ChatMessageData chatmessageData;
                   

                    if (message.HasKey("msg"))
                    {

                        chatmessageData = new ChatMessageData()

                        {
                            nickName = message["nickname"].Value,
                            message = message["msg"].Value,
                            timeToken = timetoken
                        };

                        chatmessageDatas.Add(chatmessageData);
                    }
                }

                // Called even with an empty list, so the chat chain goes on when a channel has no
                // usable history.
                userAction(chatmessageDatas);
            }
            catch (Exception e)
            {
                Console.LogError(ConsoleMessageType.PubnubExceptions, "PARSE CHAT HISTORY: " + e.Message);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Chat subscription: each incoming message is parsed to ChatMessageData before reaching
        /// userAction. Exceptions thrown by the subscribe call itself are logged and never reach
        /// onError.
        /// </summary>
        void SubscribeToChatChannel(string channelName, Action<ChatMessageData> userAction, Action<string> onConnection, Action onError)
        {
            try
            {
                pubnub.Subscribe<string>(channelName,
                            stateChange =>
                            {
                                ParseChatMessage(stateChange, userAction);

                            }, m =>
                            {
                                onConnection(string.Format("Success on SubscribeToChannel {0} msg: {1}", channelName, m));
                            }, e =>
                            {
                                DisplayErrorMessage("SubscribeToChannel " + channelName, e);
                                onError();
                            });
            }
            catch (Exception e)
            {

                Console.Log(ConsoleMessageType.PubnubExceptions, "SUSCRIBE TO CHAT CHANNEL: " + e.Message + " " + e.StackTrace);

            }
        }

        /// <summary>
        /// Raw subscription: messages reach onMessageReceived unparsed, and exceptions from the
        /// subscribe call are not caught here.
        /// </summary>
        void SubscribeToChannel(string channelName, Action<string> onMessageReceived, Action<string> onConnection, Action onError)
        {

            pubnub.Subscribe<string>(channelName, onMessageReceived, m =>
            {
                onConnection(string.Format("Success on SubscribeToChannel {0} msg: {1}", channelName, m));
            }, e =>
            {
                DisplayErrorMessage("SubscribeToChannel " + channelName, e);
                onError();
            });
        }

        /// <summary>
        /// Overload for callers that need no connect notification; it only logs the connection.
        /// </summary>
        void SubscribeToChannel(string channelName, Action<string> onMessageReceived, Action onError)
        {
            SubscribeToChannel(channelName, onMessageReceived, m =>
            {
                Display(string.Format("Success on SubscribeToChannel {0} msg: {1}", channelName, m));
            }, onError);

        }

        #endregion


        /// <summary>
        /// The two lists differ only by the comma, which is left unescaped when ignoreComma is set.
        /// </summary>
        private bool IsUnsafe(char ch, bool ignoreComma)
        {
            if (ignoreComma)
            {
                return " ~`!@#$%^&*()+=[]\\{}|;':\"/<>?".IndexOf(ch) >= 0;
            }
            return " ~`!@#$%^&*()+=[]\\{}|;':\",/<>?".IndexOf(ch) >= 0;
        }

        /// <summary>
        /// Escapes the listed punctuation and space as %XX from the character code, keeps surrogate
        /// halves raw, and sends every other character through Uri.EscapeDataString. Example:
        /// space, code 32, gives 32 / 16 = 2 and 32 % 16 = 0, so "%20"; a comma with ignoreComma
        /// false, code 44, gives "%2C".
        /// </summary>
        private string EncodeUricomponent(string s, ResponseType type, bool ignoreComma, bool ignorePercent2fEncode)
        {
            var encodedString = string.Empty;
            var o = new StringBuilder();

            foreach (char ch in s)
            {
                if (IsUnsafe(ch, ignoreComma))
                {
                    o.Append('%');
                    o.Append(ToHex(ch / 16));
                    o.Append(ToHex(ch % 16));
                }
                else if (ch == ','
                  && ignoreComma != false)
                {
                    o.Append(ch.ToString());
                }
                else if (char.IsSurrogate(ch))
                {
                    o.Append(ch);
                }
                else
                {
                    string escapeData = Uri.EscapeDataString(ch.ToString());
                    o.Append(escapeData);
                }
            }
            encodedString = o.ToString();
            // For these request types an encoded slash gets a second encoding, "%2F" becoming
            // "%252F"; publishing passes ResponseType.Publish, so this rewrite never touches
            // published messages.
            switch (type)
            {
                case ResponseType.HereNow:
                case ResponseType.DetailedHistory:
                case ResponseType.Leave:
                case ResponseType.PresenceHeartbeat:
                    if (!ignorePercent2fEncode)
                    {
                        encodedString = encodedString.Replace("%2F", "%252F");
                    }
                    break;
                default:
                    break;
            }
            return encodedString;
        }

        /// <summary>
        /// Maps 0–9 to '0'–'9' and 10–15 to 'A'–'F'; callers only pass values in 0–15 because the
        /// unsafe characters are ASCII.
        /// </summary>
        private char ToHex(int ch)
        {
            return (char)(ch < 10 ? '0' + ch : 'A' + ch - 10);
        }

        /// <summary>
        /// Sends a message by REST: removes line breaks, URI-encodes the JSON including its commas,
        /// and fills the publish URL template; success and failure are only logged.
        /// </summary>
        private void PublishToChannel(string channelName, string message)
        {

            // Nothing is sent during the tutorial, so no tutorial actions reach other players.
            if (GameBehaviour.GameManager.GameMode == GameMode.Tutorial)
            {
                return;
            }

            string filteredMessage = message.Replace("\n", string.Empty).Replace("\r", string.Empty);
            filteredMessage = EncodeUricomponent(filteredMessage, ResponseType.Publish, false, false);
            var url = string.Format(PubnubPublishURL, pubnubPublishKey, pubnubSubscribeKey, channelName, filteredMessage);

            Console.Log(ConsoleMessageType.Pubnub, "Publish URL: " + url);
            MakeWWWCall(url, (res) => {
                Console.Log(ConsoleMessageType.Pubnub, "Published: " + filteredMessage);
            }, (err) => {
                Console.LogError(ConsoleMessageType.Pubnub, "Error for url: " + url);
                Console.LogError(ConsoleMessageType.Pubnub, "Error for channel : " + channelName + " : " + err.ToString() + " Message: " + filteredMessage);
            }
            );


        }

        /// <summary>
        /// Drops the given channels; the caller's disconnectAction is handed to the client as its
        /// third argument and continues the territory chain.
        /// </summary>
        private void UnsubscribeFromChannel(string channelName, Action<string> disconnectAction)
        {
                pubnub.Unsubscribe<string>(channelName,
                    msg => 
                    Display(string.Format("Success on UnSubscribeFromChannel {0} msg: {1}", channelName, msg)),
                    disconnectAction,
                    m =>
                        Display(string.Format("Success disconnection from PubNub {0} msg: {1}", channelName, m)), e =>
                            DisplayErrorMessage("UnsuscribeFromChannel", e)
                    );
        }

                  
        static void Display(string message)
        {
            Console.Log(ConsoleMessageType.Pubnub,message);
        }


        /// <summary>
        /// Dispatches a raid-channel message on its lowercased "activityType". The first item of
        /// the parsed array is the payload; the update methods below re-parse the raw string
        /// themselves.
        /// </summary>
        public void OnExternalAreaActivity(string data)
        {
            Display(data);

			var mapNode = JSON.Parse(data);
			var map = mapNode [0];
            var activity = (string)map["activityType"];
            activity = activity.ToLower();

            if (activity.Equals("raid"))
            {
                UpdateRaidData(data);
            }
            else if (activity.Equals("claim"))
            {
                UpdateClaimedArea(data);
            }
            else if (activity.Equals("updatepoi"))
            {
                var buildingID = (string)map["buildingId"];
                GameBehaviour.WWWManager.UpdateBuilding(buildingID, false, false);
            }
            else if (activity.Equals("updatestructure"))
            {
                var buildingID = (string)map["buildingId"];
                GameBehaviour.WWWManager.UpdateBuilding(buildingID, true, false);

            }
            else if (activity.Equals("structureadded"))
            {
                var buildingID = (string)map["buildingId"];
                var areaID = (string)map["areaId"];
                var playerID = (string)map["playerId"];
                // Structures placed by this player are skipped, since the local game added them
                // already.
                if (playerID != GameBehaviour.GameManager.PlayerData.ID)
                {
                    GameBehaviour.WWWManager.UpdateNewStructure(buildingID,areaID);
                }
            } else
            {
                Console.LogError(ConsoleMessageType.Pubnub, "UNKNOWN ACTIIVTY OCCURED " + data);
            }


        }

        /// <summary>
        /// Builds a minimal PlayerData for the claimer; any faction other than "evolved", in any
        /// case, counts as Human.
        /// </summary>
        public void UpdateClaimedArea(string data)
        {
			var mapNode = JSON.Parse(data);
			var map = mapNode [0];
			var factionString = (string)map["faction"];
			var areaID = (string)map["areaId"];
            var playerData = new PlayerData()
            {
                ID = (string)map["userId"],
                Faction = factionString.ToLower() == "evolved" ? Faction.Evolved : Faction.Human,
                nickName = (string)map["nickName"]
            };

            GameBehaviour.Game.UpdateClaimedArea(areaID, playerData);
        }

        /// <summary>
        /// Maps "status" to Start, End or, for anything else, Block, accepting the value with or
        /// without surrounding quotes, then passes the raid to the game.
        /// </summary>
        public void UpdateRaidData(string raidData)
        {
            var raidMap = JSON.Parse(raidData);
            var map = raidMap[0];

            RaidEventType eventType;

            var eventString = (string)map["status"];

			eventString = eventString.ToLower();
            if (eventString.Equals("start") || eventString.Equals("\"start\"")) {
                eventType = RaidEventType.Start;
            }
            else if (eventString.Equals("end") || eventString.Equals("\"end\"")) {
                eventType = RaidEventType.End;
            }
            else {
                eventType = RaidEventType.Block;
            }

            // Coin and energy are read only when both are present; otherwise the raid is reported
            // with zero resources.
            if ((map["resources"]["coin"] != null) && (map["resources"]["energy"] != null))
            {
               var roundData = new PubnubRaidData()
                {
                    raiderID = (string)map["raiderId"],
                    areaID = (string)map["areaId"],
                    raidEventType = eventType,
                    coin = map["resources"]["coin"].AsInt,
                    energy = map["resources"]["energy"].AsInt,
                };
               GameBehaviour.Game.UpdateRaidData(roundData);

            }
            else
            {
                var roundData = new PubnubRaidData()
                {
                    raiderID = (string)map["raiderId"],
                    areaID = (string)map["areaId"],
                    raidEventType = eventType,
                    coin = 0,
                    energy = 0
                };
                 GameBehaviour.Game.UpdateRaidData(roundData);
            }
        }

        /// <summary>
        /// Handles a tracking message: skips the local player's own updates and forwards another
        /// player's position, rotation, drone flag and, when present, faction to the map pointers.
        /// </summary>
        public void UpdatePlayerData(string newPlayerData)
        {
            try
            {
                var event_map = JSON.Parse(newPlayerData);
                var map = event_map[0];
                // Only the integer 1 counts as a drone; any other or missing value means not a
                // drone.
                var isDrone = map["drone"].AsInt == 1 ? true : false;
                var playerID = (string)map["id"];
                if (GameBehaviour.GameManager.PlayerData.ID == playerID)
                {
                    return;
                }
                Console.Log(ConsoleMessageType.Pubnub, "UpdatePlayerData: " + newPlayerData);

                var playerPointerData = new PubnubTrackingData()
                {
                    id = playerID,
                    lon = map["lon"].AsFloat,
                    lat = map["lat"].AsFloat,
                    rotation = map["rotation"].AsFloat,
                    isDrone = isDrone
                };

                if (map.HasKey("faction"))
                {
                    playerPointerData.faction = FactionExtensions.ParseFaction((string)map["faction"]);
                }

                GameBehaviour.GameManager.UpdatePointerLocation(playerPointerData);
            }
            catch(Exception e) {
                Console.Log(ConsoleMessageType.PubnubExceptions, "UPDATE PLAYER DATA: " + e.Message);
            }
        }



        /// <summary>
        /// Runs the request as a coroutine so the caller returns at once; the callbacks fire on a
        /// later frame.
        /// </summary>
        private void MakeWWWCall(string url, Action<string> onSuccess, Action<string> onError)
        {
            StartCoroutine(MakeWWWCallCoroutine(url, onSuccess, onError));
        }


        private IEnumerator MakeWWWCallCoroutine(string url, Action<string> onSuccess, Action<string> onError)
        {

            var www = new WWW(url);
            yield return www;

            // Success means an empty error string; onSuccess then gets the response body.
            if (string.IsNullOrEmpty(www.error))
                onSuccess(www.text);
            else
                onError(www.error);
        }

        private void DisplayErrorMessage(string source, WWWErrorException error)
        {
            Display("Source : " + source);
            Display(error.RawErrorMessage);
        }


        private void DisplayErrorMessage(string source, Exception error)
        {
            Display("Source : " + source);
            Display(error.ToString());
        }

        /// <summary>
        /// Logs a client error field by field; only Critical errors with status 112 are logged as
        /// an "Already subscribed" warning instead of an error.
        /// </summary>
        private void DisplayErrorMessage(string source, PubnubClientError pubnubError)
        {
            Display("---");
            Display("Source : " + source);
            Display(pubnubError.StatusCode.ToString());
            switch (pubnubError.Severity)
            {
                case PubnubErrorSeverity.Critical:
                    // Status 112 is the case this class treats as an already-existing
                    // subscription.
                    if (pubnubError.StatusCode != 112)
                    {
                        Console.LogError(ConsoleMessageType.Pubnub, "Critical Error");
                    }
                    else
                    {
                        Console.LogWarning(ConsoleMessageType.Pubnub, "Already subscribed");
                    }
                    Console.Log(ConsoleMessageType.PubnubExceptions, "CRITICAL: " + pubnubError.Message);
                    break;
                case PubnubErrorSeverity.Warn:
                    Console.Log(ConsoleMessageType.PubnubExceptions, "WARNING: " + pubnubError.Message);
                    break;
                case PubnubErrorSeverity.Info:
                    Console.Log(ConsoleMessageType.PubnubExceptions, "INFO: " + pubnubError.Message);
                    break;
                default:
                    break;
            }
            // The request, response and .NET exception parts are optional and logged only when
            // present.
            if (pubnubError.DetailedDotNetException != null)
            {
                Display(pubnubError.IsDotNetException.ToString());
                Display(pubnubError.DetailedDotNetException.ToString());
            }
            Display(pubnubError.MessageSource.ToString());
            if (pubnubError.PubnubWebRequest != null)
            {
                Display(pubnubError.PubnubWebRequest.RequestUri);
                Display(pubnubError.PubnubWebRequest.Headers.ToString());
            }
            if (pubnubError.PubnubWebResponse != null)
            {
                Display(pubnubError.PubnubWebResponse.Headers.ToString());
            }
            Display(pubnubError.Description);
            Display(pubnubError.Channel);
            Display(pubnubError.ErrorDateTimeGMT.ToLongDateString());
            Display("---");
        }
	}
}
