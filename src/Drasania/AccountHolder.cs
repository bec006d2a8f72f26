/*
 * Holds a user name plus coin and energy counts as public fields.
 */
namespace DrasaNia
{
  public class AccountHolder
  {
    public string userName;
    public int coin;
    public int energy;
  }
}
