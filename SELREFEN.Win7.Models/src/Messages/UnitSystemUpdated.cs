/*
 * Data-free message marking that the unit system changed.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class UnitSystemUpdated : MessageBase
    {
    }
}
