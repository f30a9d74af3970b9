using SELREFEN.Win7.Services.AppServices;

namespace SELREFEN.Win7.Services.Profile
{
    public class ProfileProvider:AbstractDataProvider
    {
    }
}
