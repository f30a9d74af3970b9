
/*
 * Declares ProfileProvider, which adds nothing to AbstractDataProvider.
 */
namespace SELREFEN.Win7.Services.Profile
{
    public class ProfileProvider:AbstractDataProvider
    {
    }
}
