/*
 * Gender values where Unknown is 0 and so the default.
 */
namespace SELREFEN.Win7.Models.UserProfile
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
