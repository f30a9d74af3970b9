/*
 * BkgTheme groups background images under a theme type and trigger, and BkgThemeCollection holds
 * themes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Backgrounds
{
    public class BkgTheme : AbstractModel
    {
        /// <summary>
        /// New themes start with an empty image list, ThemeType.Default and ThemeTrigger.None.
        /// </summary>
        public BkgTheme()
        {
            Images = new ThemeImages();
            Type = ThemeType.Default;
            TriggerType = ThemeTrigger.None;
        }
        public ThemeType Type { get; set; }
        public ThemeTrigger TriggerType { get; set; }
        public ThemeImages Images { get; set; }
    }

    public class BkgThemeCollection : Collection<BkgTheme>
    {
        public BkgThemeCollection()
        {
        }
        /// <summary>
        /// Adds the given themes in enumeration order; the theme objects are shared, not cloned.
        /// </summary>
        public BkgThemeCollection(IEnumerable<BkgTheme> themes)
        {
            foreach (BkgTheme theme in themes)
            {
                Add(theme);
            }
        }
    }

}
