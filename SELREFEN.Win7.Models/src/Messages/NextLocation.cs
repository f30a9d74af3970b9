/*
 * Data-free message asking to move to the next location.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class NextLocation : MessageBase
    {
    }
}
