/*
 * Holds a user's gender and year of birth as a model.
 */
namespace SELREFEN.Win7.Models.UserProfile
{
    public class ProfileInfo : AbstractModel
    {
        public Gender UserGender { get; set; }
        public int YearOfBirth { get; set; }
    }
}
