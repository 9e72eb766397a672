/*
 * Holds a single-order reply: a status code in succ and the order in item.
 */
namespace Garlalin.Data
{
    public class FindOrder
    {
        public int succ { get; set; }
        public OrderItem item { get; set; }
    }
}
