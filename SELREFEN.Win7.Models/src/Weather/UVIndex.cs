namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// UV index value with its text label; both may be null.
    /// </summary>
    public class UVIndex : AbstractModel
    {
        /// <summary>
        /// Value of the index
        /// </summary>
        public int? Index
        {
            get;
            set;
        }

        /// <summary>
        /// descriptive text of the index: low, medium, etc - supplied by the XML reponse
        /// </summary>
        public string Text
        {
            get;
            set;
        }
    }
}
