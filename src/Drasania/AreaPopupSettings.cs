/*
 * Closes the generic PopupSettings over Area as a named class, adding no members.
 */
namespace DrasaNia
{
  public class AreaPopupSettings : PopupSettings<Area>
  {
  }
}
