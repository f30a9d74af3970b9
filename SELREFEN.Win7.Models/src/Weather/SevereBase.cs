/*
 * Base for severe-weather items, whose subclasses supply a description and a local-severe flag.
 * Equality and hashing here rest only on BaseDescription, and sorting rests only on IsLocalSevere.
 * SevereBaseCollection relies on Equals to drop duplicates and reports whether any local-severe
 * item or any item at all is present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELREFEN.Win7.Models.Weather
{
    public abstract class SevereBase : AbstractModel, IComparable
    {
        /// <summary>
        /// One way to display the message to the user
        /// </summary>
        public abstract string BaseDescription
        {
            get;
        }

        /// <summary>
        /// We only care about local severe weather
        /// </summary>
        public abstract bool IsLocalSevere
        {
            get;
        }

        #region IComparable Members
        /// <summary>
        /// Orders by the bool IsLocalSevere, where false sorts before true: a local item compared
        /// with a non-local one gives 1. A null argument gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var s = obj as SevereBase;

            if (obj == null) return -1;

            return IsLocalSevere.CompareTo(s.IsLocalSevere);
        }
        #endregion

        public override int GetHashCode()
        {
            var hash = 13;
            // The result is 91 plus the description's hash, so items equal under this Equals hash
            // alike.
            hash = (hash * 7) + BaseDescription.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var s = obj as SevereBase;
            if (s == null) return false;
            return (s.BaseDescription == this.BaseDescription);
        }
    }

    /// <summary>
    /// Collection of severe summary
    /// </summary>
    public class SevereBaseCollection : ObservableCollection<SevereBase>
    {
        public SevereBaseCollection()
            : base()
        {
        }

        /// <summary>
        /// Contains dispatches to the item's own Equals override, so a later item equal to an
        /// earlier one is skipped and the first one is kept.
        /// </summary>
        public SevereBaseCollection(IEnumerable<SevereWeather> swb)
        {
            foreach (var s in swb)
            {
                if (!this.Contains(s))
                    this.Add(s);
            }
        }

        public bool HasLocalSevere
        {
            get
            {
                // True as soon as one item reports IsLocalSevere.
                return this.Count(o => o.IsLocalSevere) > 0;
            }
        }

        public bool HasData
        {
            get { return this.Count > 0; }
        }
    }
}
