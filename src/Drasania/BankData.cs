/*
 * Serializable record that pairs an id and a user with energy and coin amounts.
 */
using System;

namespace DrasaNia {
	[Serializable]
	public class BankData 
	{
        public string id;
        public string user;
		public int energy;
		public int coin;
	}
}
