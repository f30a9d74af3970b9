/*
 * Holds a string array wfxtg that starts empty rather than null.
 */
namespace SELREFEN.Win7.Models.Metrics
{
    public class WxFxModel
    {
        public WxFxModel()
        {
            wfxtg = new string[0];
        }

        public string[] wfxtg { get; set; }
    }
}
