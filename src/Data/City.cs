/*
 * Holds one city's display names, URL name, ordering, status and numeric area id, and offers a
 * fixed default city.
 */
namespace Garlalin.Data
{
    public class City
    {
        public string areaName { get; set; }
        public string cityUrl { get; set; }
        public int order { get; set; }
        public int status { get; set; }
        public string shortName { get; set; }
        public double areaId { get; set; }

        public static City DefaultCity
        {
            get
            {
                // Each read builds a new instance, so callers can change it freely; order and
                // status stay 0.
                return new City { areaId = 100010000, areaName = "北京市", cityUrl = "beijing", shortName = "北京" };
            }
        }
    }
}
