/*
 * Copies a key format's ID and display name into a list item whose ToString gives the text to
 * show.
 */
using SGRAdminReaderLIB;

namespace WebAdminReader
{
    internal class WtaCardFormat
    {
        public int CardFormatID { get; private set; }
        public string CardFormatName { get; private set; }

        internal WtaCardFormat(ISGRKeyFormat sgrFormat)
        {
            CardFormatID = sgrFormat.FormatID;

            string name = sgrFormat.Name;
            // The library name wins; the language ID is translated only when that name is null or
            // empty, and the result can still be empty.
            if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(sgrFormat.NameLangID))
            {
                name = WtaTranslator.GetTranslation(sgrFormat.NameLangID);
            }
            CardFormatName = name;
        }

        public override string ToString()
        {
            string name = CardFormatName;
            // An empty or null name shows a fixed placeholder, so list entries never appear blank.
            if (string.IsNullOrEmpty(name))
            {
                name = "-- Unknown card format --";
            }
            return name;
        }
    }
}
