/*
 * UpgradeManifest lists upgrade files, each with a server URL, file name and MD5 text, and Version
 * holds a three-part version number. Version compares and hashes by Major, Minor and Build, prints
 * as "Major.Minor.Build", and can also be compared against a System.Version.
 */
using System;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Installation
{
    public class UpgradeManifest : AbstractModel
    {
        public UpgradeManifest()
        {
            ManifestFiles = new ManifestFileCollection();
        }

        public ManifestFileCollection ManifestFiles { get; set; }
    }

    public class ManifestFile
    {
        public string ServerUrl { get; set; }
        public string FileName { get; set; }
        public string MD5 { get; set; }
    }

    public class ManifestFileCollection : Collection<ManifestFile>
    {
    }
     
    public class Version : AbstractModel
    {
        /// <summary>
        /// A new Version reads 1.0.2 until its parts are set.
        /// </summary>
        public Version()
        {
            Major = 1;
            Minor = 0;
            Build = 2;
        }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }

        public override bool Equals(object obj)
        {
            // Only the exact Version type matches, so a subclass instance never equals a plain
            // Version.
            if (obj == null || GetType() != obj.GetType())
                return false;
            Version v = obj as Version;
            if (v == null)
                return false;
            return (v.Major == Major && v.Minor == Minor && v.Build == Build);
        }

        public override int GetHashCode()
        {
            // Sums the three parts, so equal versions hash alike, while 1.0.2 and 0.1.2 both hash
            // to 3.
            return (this.Major + this.Minor + this.Build).GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}",Major,Minor,Build);
        }

        public bool Equals(System.Version ver)
        {
            return (ver.Major == this.Major && ver.Minor == this.Minor && ver.Build == this.Build);
        }
    }
}
