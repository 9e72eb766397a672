/*
 * Holds the single deal returned by a single-deal response.
 */
namespace Garlalin.Data
{
    public partial class FindDeal
    {
        public Deal deal { get; set; }
    }
}
