/*
 * Holds one login reply; the static loginInfo is the login shared by the pages and App, and null
 * there means nobody is logged in.
 */
namespace Garlalin.Data
{
    public partial class Login
    {
        public static Login loginInfo;

        public double balance { get; set; }
        /// <summary>
        /// LoginPage compares this with Utils.SUCCESS_CODE to decide whether the login worked.
        /// </summary>
        public int succ { get; set; }
        public string ticket { get; set; }
        public string name { get; set; }
        public double userId { get; set; }
        public double moneySave { get; set; }
        public string mobile { get; set; }
        public bool active { get; set; }

        public Login()
        {
        }
    }
}
