/*
 * Holds a travel-deal response: a total count and the array of Deal records.
 */
namespace Garlalin.Data
{
    public partial class FindTravelDeals
    {
        public int count { get; set; }
        public Deal[] array { get; set; }
    }
}
