/*
 * Message carrying the server settings and local app settings after initialization.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class SettingsInitialized : MessageBase
    {
        public Settings.ServerSettings ServerSettings { get; set; }
        public Settings.AppSettings LocalSettings { get; set; }
    }
}
