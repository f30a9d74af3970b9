/*
 * Base for the model classes: it converts nullable temperatures, distances and pressures between
 * unit systems, and gives subclasses a thread-safe PropertyChanged event. Each converter returns
 * null for null input and otherwise works on the value. Subscriptions live in one private delegate
 * field that add and remove replace by compare-and-swap, and RaisePropertyChanged reads that field
 * to notify.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

namespace SELREFEN.Win7.Models
{
    public abstract class AbstractModel : INotifyPropertyChanged 
    {
        /// <summary>
        /// Runs once before first use and fixes the number format to en-US, so formatted decimals
        /// use its separator rather than the current culture's, as the map URL builders in Location
        /// need.
        /// </summary>
        static AbstractModel() 
        {
            NFI = new CultureInfo("en-US").NumberFormat;
        }

        public object Tag { get; set; }

        protected static NumberFormatInfo NFI { get; set; }

        protected int? FahrenheitToCelsius(int? temp)
        {
            if (!temp.HasValue)
            {
                return null;
            }
            // Integer arithmetic truncates toward zero: 100 gives 340 / 9 = 37, and 0 gives -160 /
            // 9 = -17.
            return ((temp.Value - 32) * 5)/9;
        }

        protected int? CelsiusToFahrenheit(int? temp)
        {
            if (!temp.HasValue)
            {
                return null;
            }
            // Multiplies before dividing, so 37 gives 333 / 5 = 66, plus 32 is 98.
            return ((temp.Value * 9) / 5) + 32;
        }

        protected int? MilesToKm(int? miles)
        {
            if(!miles.HasValue)
            {
                return null;
            }
            // Casting back to int truncates: 10 miles gives 16.1, returned as 16.
            return (int) ((double) miles*1.61);
        }

        protected int? KmToMiles(int? km)
        {
            // km to miles conversion
            if (!km.HasValue)
            {
                return null;
            }
            // 10 km gives 6.21, truncated to 6; MilesToKm(6) then gives 9, not 10.
            return (int)((double)km / 1.61);
        }

        protected double? InToMb(double? inches)
        {
            if (!inches.HasValue)
            {
                return null;
            }

            return (double)inches * 33.8637526;
        }

        protected double? MbToIn(double? millibars)
        {
            if (!millibars.HasValue)
            {
                return null;
            }

            return (double)millibars * 0.0295301;
        }


        private PropertyChangedEventHandler propChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: build a combined delegate and swap it in only if the field still
                // holds what was read; otherwise CompareExchange returns the newer list and the
                // loop retries, so no subscription is lost.
                PropertyChangedEventHandler handler = propChanged;
                PropertyChangedEventHandler check;
                do
                {
                    check = handler;
                    PropertyChangedEventHandler newVal = (PropertyChangedEventHandler)Delegate.Combine(check, value);
                    handler = Interlocked.CompareExchange(ref propChanged, newVal, check);
                } while (handler != check);
            }
            remove
            {
                PropertyChangedEventHandler handler = propChanged;
                PropertyChangedEventHandler check;
                do
                {
                    check = handler;
                    // Same retry loop as add; Delegate.Remove leaves the list unchanged if value
                    // was never added.
                    PropertyChangedEventHandler newVal = (PropertyChangedEventHandler)Delegate.Remove(check, value);
                    handler = Interlocked.CompareExchange(ref propChanged, newVal, check);
                } while (handler != check);
            }
        }

        protected void RaisePropertyChanged(string name)
        {
            // Read once, so a handler removed on another thread after the check is still called
            // instead of a null field.
            PropertyChangedEventHandler handler = propChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
