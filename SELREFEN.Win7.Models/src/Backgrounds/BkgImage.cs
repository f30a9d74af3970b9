/*
 * Identifies a background image by Url and ImageName; LastUpdated is carried along but ignored by
 * equality and hashing.
 */
using System;

namespace SELREFEN.Win7.Models.Backgrounds
{
    public class BkgImage
    {
        public string Url { get; set; }
        public string ImageName { get; set; }
        public DateTime LastUpdated { get; set;} 

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            BkgImage img = obj as BkgImage;
            if (img == null)
                return false;
            return (this.Url == img.Url && ImageName == img.ImageName);
        }

        public override int GetHashCode()
        {
            // Joins the two compared fields with a dot and hashes that, so equal images hash
            // alike.
            return String.Format("{0}.{1}", this.Url, this.ImageName).GetHashCode();
        }
    }

    public class ThemeImages : System.Collections.ObjectModel.Collection<BkgImage>
    {
    }
}
