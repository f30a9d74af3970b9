/*
 * Holds a standard and a blunt phrase plus an optional type code; no logic.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public class Rain
    {
        public string StandardPhrase
        {
            get;
            set;
        }
 
        public string BluntPhrase
        {
            get;
            set;
        }

        public int? TypeCode
        {
            get;
            set;
        }
    }
}
