using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The signed-in user as the app shows them, loaded from the user's usersPublic record.
/// </summary>
public class Player : IZSingleton<Player>
{
    [Serializable]
    public class PlayerData
    {
        public string username;
        public string thumbnailAddress;
        public Sprite thumbnail;
        public int coins;
        public int energyCores;
        public int iridiumCores;
        public bool debugMode;
    }

    public PlayerData playerData = new PlayerData();
    public bool hasInceptor;

    /// <summary>
    /// Seconds WaitFacebookConnected waits for the server to mark the account as linked.
    /// </summary>
    private const float facebookConnectedTimeOut = 30f;

    public void LoadData(Action success, Action<string> failure)
    {
        DataConnection.Instance.ReadValueAsJson(new string[] { Global.usersPublic, Auth.Instance.UserId }, (read, json) =>
        {
            if (!read || string.IsNullOrEmpty(json))
            {
                if (failure != null)
                    failure("Cannot read user data");
                return;
            }
            DataEntities.UserPublic user = JsonUtility.FromJson<DataEntities.UserPublic>(json);
            playerData.username = user.username;
            playerData.thumbnailAddress = user.thumbnail;
            hasInceptor = user.hasInceptor;
            if (success != null)
                success();
        });
    }

    /// <summary>
    /// Uploads the photo as the user's thumbnail and stores its address in the user's usersPublic
    /// record.
    /// </summary>
    public void UploadNewPhoto(Texture2D photo)
    {
        Auth.Instance.UploadPhoto(photo.EncodeToJPG(), url =>
        {
            DataConnection.Instance.SetValue(url, new string[] { Global.usersPublic, Auth.Instance.UserId, "thumbnail" });
        }, error =>
        {
            Debug.Log("[Player] photo upload failed: " + error);
        });
    }

    /// <summary>
    /// Reads the user's Facebook profile through the Graph API.
    /// </summary>
    public void LoadFacebookData(Action success, Action<string> failure)
    {
        FB.API("me?fields=id,name,email", HttpMethod.GET, result =>
        {
            if (result.Error != null)
            {
                failure(result.Error);
                return;
            }
            Debug.Log("[Player] Facebook data loaded: " + result.ResultDictionary["name"]);
            success();
        });
    }

    /// <summary>
    /// Waits for the server to mark the user's private record as linked to Facebook.
    /// </summary>
    public void WaitFacebookConnected(Action success, Action<string> failure)
    {
        StartCoroutine(WaitFacebookConnectedRoutine(success, failure));
    }

    private IEnumerator WaitFacebookConnectedRoutine(Action success, Action<string> failure)
    {
        bool connected = false;
        string[] path = { Global.usersPrivate, Auth.Instance.UserId, "facebookConnected" };
        Action<string, object> onValue = (key, value) => { connected = "true".Equals(value); };
        DataConnection.Instance.SubscribeToNode(onValue, path);
        float waited = 0;
        while (!connected && waited < facebookConnectedTimeOut)
        {
            waited += Time.deltaTime;
            yield return null;
        }
        DataConnection.Instance.UnsubscribeFromNode(onValue, path);
        if (connected)
            success();
        else
            failure("The Facebook account was not connected");
    }
}
