/*
 * Trigger kinds with explicit values from None = 0 to All = 5; InitOnly has no value of its own,
 * so it follows All and equals 6.
 */
namespace SELREFEN.Win7.Models.Backgrounds
{
    public enum ThemeTrigger
    {
        None = 0,
        LocationChanged = 1,
        Timer = 2,
        PageChanged = 3,
        Weather = 4,
        All = 5,
        InitOnly
    }
   
}
