using UnityEngine;
using System;


namespace DrasaNia
{
    /// <summary>
    /// просто какая-то заготовочка скрипта для авторизации
    /// </summary>

    [Serializable]
    public class LoginData
    {
        /// <summary>
        /// Held as plain serializable fields, so JsonUtility or the inspector can read both values.
        /// </summary>
        public string email;
        public string password;

        public LoginData() { }
    }
}
