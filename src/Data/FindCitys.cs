/*
 * Pairs an array of City entries with a separate size count.
 */
namespace Garlalin.Data
{
    public class FindCitys
    {
        public int size { get; set; }
        public City[] array { get; set; }
    }
}
