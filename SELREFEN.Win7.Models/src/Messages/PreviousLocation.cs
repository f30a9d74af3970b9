/*
 * Data-free message asking to move to the previous location.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class PreviousLocation : MessageBase
    {
    }
}
