namespace Garlalin.Data
{
    /// <summary>
    /// Reply wrapping a single deal.
    /// </summary>
    public class FindDeal 
    {
        public Deal deal { get; set; }
    }
}
