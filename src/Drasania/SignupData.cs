using System;
using DrasaNia;
using UnityEngine;

namespace DrasaNia
{
    /// <summary>
    /// Signup payload; GetLoginData reuses its email and password for login.
    /// </summary>
    [Serializable]
    public class SignupData
    {
        public string deviceID;
        public string email;
        public Faction faction;
        public GeoLocation geoPosition;
        public string nickname;
        public string password;
        public string referralCode;

        public LoginData GetLoginData()
        {
            return new LoginData()
            {
                email = this.email,
                password = this.password,
            };
        }
    }

    /// <summary>
    /// This class is only used to set the default signup data parameters
    /// when debugging running on the editor
    /// as to avoid having to write them by hand every time.
    /// </summary>
    [Serializable]
    public class DebugSignupData
    {
        /// <summary>
        /// The id is substituted into the {0} placeholder of email, nickname and deviceID, so one
        /// asset can produce distinct accounts.
        /// </summary>
        [SerializeField, Tooltip("This will be used to replace{0}")]
        string id;
        [SerializeField]
        string email;
        [SerializeField]
        Faction faction;
        [SerializeField]
        string nickname;
        [SerializeField]
        string password;
        [SerializeField]
        string referralCode;
        [SerializeField]
        string deviceID;

        /// <summary>
        /// The format strings must not contain stray braces, or string.Format throws
        /// FormatException. Password and referral code are used as-is.
        /// </summary>
        public SignupData GetSignupData(GeoLocation geoPosition)
        {
            return new SignupData()
            {
                email = string.Format(email,id),
                faction = faction,
                geoPosition = geoPosition,
                nickname = string.Format(nickname,id),
                password = password,
                referralCode = referralCode,
                deviceID = string.Format(deviceID,id)
            };
        }

    }
}
