/*
 * A serializable team record that holds the name, ID, avatar name, member count and faction.
 */
using UnityEngine;
using Regex = System.Text.RegularExpressions.Regex;

namespace DrasaNia
{
	[System.Serializable]
	public class TeamData
	{
		public string avatarName;
		public int memberCount;
		public string name;
		public string teamID;
		public Faction faction;
	}

}
