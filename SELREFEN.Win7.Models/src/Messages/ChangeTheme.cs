/*
 * Message carrying the ThemeType to switch to.
 */
using SELREFEN.Win7.Models.Backgrounds;

namespace SELREFEN.Win7.Models.Messages
{
    public class ChangeTheme : MessageBase
    {
        public ThemeType NewTheme { get; set; }
    }
}
