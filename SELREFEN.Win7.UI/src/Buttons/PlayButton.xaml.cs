/*
 * Declares the IsPlaying flag on this button as a dependency property, so markup can bind, style
 * or animate it; it starts false.
 */
using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class PlayButton
    {
        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(PlayButton), new PropertyMetadata(false));


        public PlayButton()
        {
            InitializeComponent();
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }
    }
}
