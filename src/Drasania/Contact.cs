/*
 * Plain data holders: a chat message with sender nickname and time token, and a serializable
 * contact record.
 */
using System;
using UnityEngine;

namespace DrasaNia
{
    public class ChatMessageData
    {
        public string nickName;
        public string message;
        public long timeToken;
    }

    [Serializable]
    public class ContactData
    {
        public string name;
        public string avatarName;
        public string number;

    }
}
