namespace SELREFEN.Win7.UI.Controls.Buttons
{
    /// <summary>
    /// The icons an IconButton can show; None shows no icon.
    /// </summary>
    public enum IconButtonType
    {
        None,
        Pause,
        Play,
        Gear,
        Search,
        LeftArrow,
        RightArrow,
        UpArrow,
        TrashCan,
        Delete,
        VideoCamera,
        Article
    }
}
