/*
 * Lets a WebBrowser's content resize its hosting UserControl by animating the container's Width
 * and Height from their current values. The class is marked ComVisible so its public methods can
 * be called through COM. Each resize raises ExpandingOrCollapsing. It passes true only when the
 * timed ResizeAd targets a size other than the stored one, and false otherwise. InitSize sets the
 * size that ResetSize returns to. The constructor turns off script error dialogs through the
 * browser's internal COM object, and retries on Loaded if that object does not exist yet.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SELREFEN.Win7.UI.Controls.Browser
{
    /// <summary>
    /// IClass. Setup for browser callbacks.
    /// http://stackoverflow.com/questions/156046/show-site-in-wpf-webbrowser-control
    /// </summary>
    [ComVisible(true)]
    public class AdInterOp
    {
        /// <summary>
        /// Default 300x250 is the ResetSize target until InitSize replaces it.
        /// </summary>
        private int browserHeight = 250;
        private int browserWidth = 300;
        private readonly WebBrowser browser;
        private readonly UserControl container;
        /// <summary>
        /// Backing delegate for ExpandingOrCollapsing. It is null with no subscribers, hence the
        /// null checks before each call.
        /// </summary>
        private Action<bool> sizing;

        public AdInterOp(WebBrowser b, UserControl c)
        {
            browser = b;
            container = c;
            
            //Hides Javascript language browser error box (just incase)
            HideScriptErrors(browser, true);
        }

        /// <summary>
        /// Let someone know the control is expanding.
        /// </summary>
        public event Action<bool> ExpandingOrCollapsing
        {
            add { sizing += value; }
            remove { sizing -= value; }
        }

        /// <summary>
        /// Used to prevent sites from resizing.
        /// </summary>
        /// <returns></returns>
        public string CanResize()
        {
            // Returns the string "true" in every case.
            return "true";
        }

        /// <summary>
        /// Only records the size. Nothing is animated here.
        /// </summary>
        public void InitSize(int w, int h)
        {
            browserWidth = w;
            browserHeight = h;
        }

        /// <summary>
        /// ms is the duration of both animations.
        /// </summary>
        public void ResizeAd(int w, int h, int ms)
        {
            // With 300x250 stored, ResizeAd(300,250,400) reports false and ResizeAd(600,250,400)
            // reports true. Both dimensions must match for false.
            if (w == browserWidth && h == browserHeight && sizing != null)
                sizing(false);
            else if (sizing != null)
                sizing(true);

            var animWidth = new DoubleAnimation();
            animWidth.From = container.Width;
            animWidth.To = w;
            animWidth.Duration = TimeSpan.FromMilliseconds(ms);

            container.BeginAnimation(FrameworkElement.WidthProperty, animWidth);
            //width animation begin

            var animHeight = new DoubleAnimation();
            animHeight.From = container.Height;
            animHeight.To = h;
            animHeight.Duration = TimeSpan.FromMilliseconds(ms);

            container.BeginAnimation(FrameworkElement.HeightProperty, animHeight); //height animation begin
        }

        /// <summary>
        /// Always reports false and animates over a fixed 500 ms.
        /// </summary>
        public void ResetSize()
        {
            if (sizing != null)
                sizing(false);

            var animWidth = new DoubleAnimation();
            animWidth.From = container.Width;
            animWidth.To = browserWidth;
            animWidth.Duration = TimeSpan.FromMilliseconds(500);

            container.BeginAnimation(FrameworkElement.WidthProperty, animWidth); //width animation begin

            var animHeight = new DoubleAnimation();
            animHeight.From = container.Height;
            animHeight.To = browserHeight;
            animHeight.Duration = TimeSpan.FromMilliseconds(500);

            container.BeginAnimation(FrameworkElement.HeightProperty, animHeight); //height animation begin
        }

        /// <summary>
        /// Uses a fixed 500 ms and always reports false, even when w and h differ from the stored
        /// size.
        /// </summary>
        public void ResizeAd(int w, int h)
        {
            if (sizing != null)
                sizing(false);

            var animWidth = new DoubleAnimation();
            animWidth.From = container.Width;
            animWidth.To = w;
            animWidth.Duration = TimeSpan.FromMilliseconds(500);

            container.BeginAnimation(FrameworkElement.WidthProperty, animWidth); //width animation begin

            var animHeight = new DoubleAnimation();
            animHeight.From = container.Height;
            animHeight.To = h;
            animHeight.Duration = TimeSpan.FromMilliseconds(500);

            container.BeginAnimation(FrameworkElement.HeightProperty, animHeight); //height animation begin
        }

        /// <summary>
        /// Reads the private field _axIWebBrowser2 by reflection and sets its Silent property
        /// through late binding.
        /// </summary>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            // http://stackoverflow.com/questions/156046/show-site-in-wpf-webbrowser-control

            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2",
                                                              BindingFlags.Instance | BindingFlags.NonPublic);
            // If the field is not found, the method returns and nothing changes.
            if (fiComWebBrowser == null)
                return;

            var objComWebBrowser = fiComWebBrowser.GetValue(wb);
            // The COM object is null before the browser loads, so the call is deferred to Loaded.
            if (objComWebBrowser == null)
            {
                wb.Loaded += BrowserLoaded;
                return;
            }

            objComWebBrowser.GetType().InvokeMember("Silent",
                                                    BindingFlags.SetProperty,
                                                    null,
                                                    objComWebBrowser,
                                                    new object[] { hide });
        }

        ///<summary>
        /// Try to force the object off. It can work the 2nd time around!!!!
        ///</summary>
        ///<param name="sender"></param>
        ///<param name="e"></param>
        private void BrowserLoaded(object sender, RoutedEventArgs e)
        {
            var wb = sender as WebBrowser;
            if (wb == null)
                return;

            // If the object is still null, HideScriptErrors registers the handler again before the
            // removal below. One registration then remains for the next Loaded.
            HideScriptErrors(browser, true);
            wb.Loaded -= BrowserLoaded;
        }
    }
}
