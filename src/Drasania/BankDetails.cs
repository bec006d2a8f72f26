/*
 * Pairs an id string with a list of AccountHolder records.
 */
using System.Collections.Generic;

namespace DrasaNia
{
  public class BankDetails
  {
    public string id;
    public List<AccountHolder> accountHolders;
  }
}
