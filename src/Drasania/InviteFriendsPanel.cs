/*
 * Sets up an invite screen once: it loads contacts, shows the remaining invite count from
 * GameManager and passes a trimmed contact list to contactListPanel. Invite checks the typed
 * address and asks WWWManager to send an invite while invites remain. DecInvitesLeft lowers the
 * count and writes it to both GameManager.PlayerInvites and the label.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DrasaNia
{
    public class InviteFriendsPanel : GameBehaviour
    {
        public UIInput                                                                   email;
        public UILabel                                                                   invitesRemainingMessage;
        public ContactListPanel contactListPanel;
        public int invitesLeft;

        private bool                                                                     firstTime = true;

        private void InitImpl(Faction faction)
        {
            // Only the first call does any work, so later Init calls keep the earlier faction look
            // and contact list.
            if (!firstTime)
            {
                return;
            }

            Contacts.LoadContactList();
            Console.Log(ConsoleMessageType.GUI, "Contacts :" + Contacts.ContactsList.Count);
            firstTime = false;

            invitesLeft = GameManager.PlayerInvites;

            GetComponent<FactionLookSetter>().UpdateFactionLook(faction);

            invitesRemainingMessage.text = "Number of invites remaining: " + invitesLeft;

            // Groups contacts by the first character of Name, keeps up to seven per group and
            // flattens them. For example, ten names starting with A and three with B give seven
            // plus three, which is ten contacts.
            var one = Contacts.ContactsList.GroupBy(contact => contact.Name[0]);

            var two = one.Select(group => group.Take(7));

            var three = two.SelectMany(x => x);

            Debug.Log(one.Count());

            contactListPanel.Init(three);
        }

        public void Init(Faction faction)
        {
            InitImpl(faction);
        }

        public void DecInvitesLeft()
        {
            --invitesLeft;
            GameManager.PlayerInvites   = invitesLeft;
            invitesRemainingMessage.text = "Number of invites remaining: " + invitesLeft;
        }

        public void Invite()
        {
            if (invitesLeft > 0)
            {
                EmailValidator validator = new EmailValidator(GUIManager.ShowError, "Email");
                if (validator.Validate(email.value))
                {
                    WWWManager.InviteFriend(email.value);
                }
            }
            else
            {
                GUIManager.ShowError("You don't have any invites left.", GUIManager.DoNothing);
            }
        }
    }
}
