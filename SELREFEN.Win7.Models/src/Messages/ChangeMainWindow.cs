/*
 * Asks for the main window to show a control type with optional data and layout flags. Header,
 * footer, body and ad flags default to true, ShowHeader being nullable; full-screen and overlay
 * default to false.
 */
using System;

namespace SELREFEN.Win7.Models.Messages
{
    public class ChangeMainWindow : MessageBase
    {
        public ChangeMainWindow()
        {
            ShowHeader = true;
            ShowFooter = true;
            ShowBody = true;
            ShowAd = true;
        }
        public Type ControlType{ get; set; }
        public bool? ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowBody { get; set; }
        public bool ShowAd { get; set; }
        public bool IsFullScreen { get; set; }
        public bool IsOverlay { get; set; }
        public object DataParameter { get; set; }
    }
}
