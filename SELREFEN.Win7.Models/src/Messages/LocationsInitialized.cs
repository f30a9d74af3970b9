/*
 * Data-free message marking that locations have been initialized.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class LocationsInitialized : MessageBase
    {
    }
}
