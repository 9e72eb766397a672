/*
 * Extends FindTravelDeals with a travelTo string and a numeric now value.
 */
namespace Garlalin.Data
{
    public partial class FindTravelDeals
    {
        public string travelTo { get; set; }

        public double now { get; set; }
    }
}
