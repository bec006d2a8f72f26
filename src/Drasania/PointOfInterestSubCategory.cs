/*
 * Declares the point-of-interest kinds; members take implicit values 0 (Bank) to 27 (Other), so
 * inserting one shifts every later value.
 */
namespace DrasaNia
{
    // The kinds of place a point of interest stands on.
    public enum PointOfInterestSubCategory
    {
        Bank,
        Excange,
        College,
        University,
        Library,
        Bar,
        Biergarten,
        Cafe,
        Fastfood,
        Icecream,
        Pub,
        Playground,
        Dentist,
        Doctor,
        HospitalEmergency,
        Hospital,
        Pharmacy,
        Restaurant,
        PostOffice,
        BusStop,
        Fuel,
        Lighthouse,
        Marina,
        RentalCar,
        Subway,
        Station,
        TramStop,
        Other
    }
}
