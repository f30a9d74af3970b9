/*
 * Message naming the control type for a seasonal page.
 */
using System;

namespace SELREFEN.Win7.Models.Messages
{
    public class SeasonalPage : MessageBase
    {
        public Type ControlType { get; set; }
    }
}
