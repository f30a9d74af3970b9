/*
 * Four notification kinds valued 0 to 3, with Precip first and so the default.
 */
namespace SELREFEN.Win7.Models.Notifications
{
    public enum NotificationType
    {
        Precip,
        Severe,
        NonSevere,
        Upgrade
    }
}
