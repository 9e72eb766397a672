/*
 * Extends FindCoupons with a numeric sendNum value read from the response.
 */
namespace Garlalin.Data
{
    public partial class FindCoupons
    {
        public double sendNum { get; set; }
    }
}
