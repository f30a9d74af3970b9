/*
 * Data-free message marking that settings were updated.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class SettingsUpdated : MessageBase
    {
    }
}
