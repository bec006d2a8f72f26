/*
 * Popup menu settings whose item actions each receive a Building.
 */
namespace DrasaNia
{
  public class PoiPopupSettings : PopupSettings<Building> { }
}
