/*
 * Saved credentials plus the auto-login choice, stored through SettingsReader and read by App at
 * launch.
 */
namespace Garlalin.Data
{
    public class UserInfo
    {
        public string userName { get; set; }
        public string password { get; set; }
        public bool isAutoLogin { get; set; }
    }
}
