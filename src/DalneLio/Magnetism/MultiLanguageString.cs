namespace DalneLio.Magnetism
{
    /// <summary>
    /// A text of the config tables in each of the game's languages.
    /// </summary>
    public class MultiLanguageString
    {
        public string SimplifiedChinese { get; set; }
        public string English { get; set; }
        public string Japanese { get; set; }
        public string Korean { get; set; }
        public string TraditionalChinese { get; set; }

        /// <summary>
        /// The text in the current language.
        /// </summary>
        public string CurrentString
        {
            get
            {
                return I2.Loc.LocalizationManager.GetCurrentLanguageOfText(SimplifiedChinese, English, Japanese, Korean, TraditionalChinese);
            }
        }
    }
}
