namespace Garlalin.Data
{
    /// <summary>
    /// One page of coupons; array feeds the Coupons lists.
    /// </summary>
    public class FindCoupons
    {
        public double sendNum { get; set; }
        public int succ { get; set; }
        public Coupon[] array { get; set; }
    }
}
