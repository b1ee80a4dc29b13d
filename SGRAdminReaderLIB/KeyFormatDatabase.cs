/*
 * Keeps the list of key formats in memory and stores it as XML in a fixed file under the common
 * application data folder. LoadKeyFormats creates the folder if needed, then reads the file, or
 * builds the built-in formats when there is no file or loading is switched off. It upgrades older
 * versions and throws SGRAdminReaderException when the file cannot be read or has an unknown
 * version. It then mirrors m_KeyFormats into an ISGRKeyFormat list for callers and recomputes the
 * highest format ID. SaveKeyFormats replaces the list, numbers new formats from that ID and
 * rewrites the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SGRAdminReaderLIB
{
    /// <summary>
    ///  Database read and write of Formats - 
    ///  from/to OneProxAdminFormats.xml which is in ProgramData\LorreTor\OneProxAdmin
    /// </summary>
    [XmlRoot(ElementName="SGRAdminReader")]
    public class KeyFormatDatabase
    {
        /// <summary>
        /// Written as an attribute of the root element and compared by DatabaseUpgrade against
        /// m_ThisBuildFormatsVersion.
        /// </summary>
        [XmlAttribute("FormatsVersion")]
        public int m_FormatsVersion;

        /// <summary>
        /// Written to the file, but recalculated from the formats on every load and save, so a
        /// stored value is not used as it stands.
        /// </summary>
        [XmlAttribute("LastUsedFormatID")]
        public int m_LastUsedFormatID;
        
        [XmlArray("KeyFormats")]
        public List<KeyFormat> m_KeyFormats;

        /// <summary>
        /// Not serialized; holds the same KeyFormat objects as m_KeyFormats. FormatsList returns
        /// this list itself, so editing its objects edits the loaded formats directly.
        /// </summary>
        private List<ISGRKeyFormat> m_KeyFormatsByInterface;

        static string m_XmlFile_Name = "OneProxAdminFormats.xml";
        static string m_XmlFile_Folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "LorreTor\\OneProxAdmin");
        static string m_XmlFile_FullPath = System.IO.Path.Combine(m_XmlFile_Folder, m_XmlFile_Name);
        
        // format version in this build
        static int m_ThisBuildFormatsVersion = 3;

        // no external constructors - use one of statics
        private KeyFormatDatabase() { }

        // the real work
        internal static KeyFormatDatabase LoadKeyFormats(bool loadFromFile = true)
        {
            // XmlFile_Folder is a constant - but may not exist
            if (!Directory.Exists(m_XmlFile_Folder))
            {
                Directory.CreateDirectory(m_XmlFile_Folder);
            }

            // Null comes back only when an existing file fails to deserialize, and becomes a
            // BadFormatsFile error.
            KeyFormatDatabase keyFormatDB = SerializeFromFile(loadFromFile);
            if (keyFormatDB == null)
            {
                throw new SGRAdminReaderException(eSGRErrorID.BadFormatsFile);
            }

            // will throw if not acceptable
            DatabaseUpgrade.Upgrade(keyFormatDB, m_ThisBuildFormatsVersion);

            // prepare list of ISGRKeyFormat as well
            keyFormatDB.m_KeyFormatsByInterface = new List<ISGRKeyFormat>();
            // Filled after the upgrade, so it holds the upgraded objects.
            keyFormatDB.m_KeyFormatsByInterface.AddRange(keyFormatDB.m_KeyFormats);

            // calculate m_LastUsedFormatID
            keyFormatDB.SetLastUsedFormatID();

            return keyFormatDB;
        }

        [XmlIgnore]
        public List<ISGRKeyFormat> FormatsList
        {
            get  {
                return m_KeyFormatsByInterface;
            }
        }

        // the real work
        internal void SaveKeyFormats(List<ISGRKeyFormat> keyFormats)
        {
            // move updated keys into member list of KeyFormats
            m_KeyFormats.Clear();
            // Each item must be a KeyFormat, since foreach casts it. Formats with an ID of zero or
            // below, such as those from CreateKeyFormat, take the next free ID: with a highest ID
            // of 6, two new formats become 7 and 8.
            foreach (KeyFormat format in keyFormats)
            {
                if (format.FormatID <= 0)
                {
                    m_LastUsedFormatID++;
                    format.FormatID = m_LastUsedFormatID;
                }
                m_KeyFormats.Add(format);
            }

            // adjust the interface list
            m_KeyFormatsByInterface.Clear();
            m_KeyFormatsByInterface.AddRange(m_KeyFormats);

            SetLastUsedFormatID();

            // The file is written only once the IDs are settled, so the saved LastUsedFormatID
            // matches the highest ID in it.
            SerializeToFile();
        }

        internal List<ISGRKeyFormat> CloneFormatsList()
        {
            List<ISGRKeyFormat> objectCopy = new List<ISGRKeyFormat>();
            // Each copy is a separate KeyFormat, so a caller can edit the copies and pass them to
            // SaveKeyFormats without touching the loaded formats before then.
            foreach (KeyFormat format in m_KeyFormats)
            {
                KeyFormat formatCopy = (KeyFormat)format.Clone();
                objectCopy.Add(formatCopy);
            }

            return objectCopy;
        }

        private void SerializeToFile()
        {
            // Overwrites the whole file; the folder was created by LoadKeyFormats.
            StreamWriter sr = new StreamWriter(m_XmlFile_FullPath);

            XmlSerializer mySerializer = new XmlSerializer(typeof(KeyFormatDatabase));
            mySerializer.Serialize(sr, this);

            sr.Close();
        }

        private static KeyFormatDatabase SerializeFromFile(bool loadFromFile = true)
        {
            KeyFormatDatabase keyFormatDB = null;
            // With loadFromFile false an existing file is ignored and the built-in formats come
            // back at this build's version; they reach the file only when SaveKeyFormats runs.
            if (File.Exists(m_XmlFile_FullPath) & loadFromFile)
            {
                try
                {
                    using (StreamReader sr = new StreamReader(m_XmlFile_FullPath))
                    {
                        XmlSerializer mySerializer = new XmlSerializer(typeof(KeyFormatDatabase));
                        keyFormatDB = (KeyFormatDatabase)mySerializer.Deserialize(sr);
                    }
                }
                catch
                {
                    // Any read or deserialization error turns into null instead of propagating.
                    keyFormatDB = null;
                }
            }
            else
            {
                // build an empty structure of the correct version - then populate  with built in keys
                keyFormatDB = new KeyFormatDatabase();
                keyFormatDB.m_FormatsVersion = m_ThisBuildFormatsVersion;
                keyFormatDB.m_KeyFormats = new List<KeyFormat>();

                keyFormatDB.CreateBuiltInEntries(keyFormatDB.m_KeyFormats);
            }

            return keyFormatDB;
        }
        /// <summary>
        /// Leaves 0 when the list is empty or no ID is positive.
        /// </summary>
        void SetLastUsedFormatID()
        {
            int max = 0;
            foreach (KeyFormat format in m_KeyFormats)
            {
                if (max < format.FormatID)
                    max = format.FormatID;
            }
            m_LastUsedFormatID = max;

        }
        /// <summary>
        /// Builds six formats with IDs 1 to 6: three from StaticKeyFormats and three Wiegand
        /// layouts set out here, each naming itself through NameLangID with Name left null.
        /// </summary>
        void CreateBuiltInEntries(List<KeyFormat> listKeyFormats)
        {
            int nextFormatID = 1;

            KeyFormat aTemp;

            aTemp = StaticKeyFormats.Create(eStaticKeyFormatID.PACProximity, nextFormatID++);
            listKeyFormats.Add(aTemp);

            aTemp = StaticKeyFormats.Create(eStaticKeyFormatID.OneProxSmart, nextFormatID++);
            listKeyFormats.Add(aTemp);

            aTemp = StaticKeyFormats.Create(eStaticKeyFormatID.WiegandUniversal, nextFormatID++);
            listKeyFormats.Add(aTemp);

            #region wiegand 37 4
            // Wiegand 37 bit - HID H10304 card format
            aTemp = new KeyFormat();
            aTemp.FormatID = nextFormatID++;
            aTemp.Name = null;
            aTemp.NameLangID = "STR_KEY_FORMAT_WIEGAND_H10304_W37";
            aTemp.Description = "37 bit Wiegand HID type 2 - H10304 card format";
            aTemp.DisplayInDecimal = true;
            aTemp.ReaderTypeID = eReaderTypeID.Wiegand_2601_format;
            aTemp.WiegandSubtypeID = eWiegandSubTypeID.CustomWiegand;
            aTemp.StaticKeyFormatID = eStaticKeyFormatID.None;
            // 37 bits with both parities leaves 35 data bits, so KeyCodeAnalyser reads the
            // facility from bits 19-34 and the token from bits 0-18.
            aTemp.TotalLength = 37;
            aTemp.FacilityStart = 2;
            aTemp.FacilityLength = 16;
            aTemp.TokenStart = 18;
            aTemp.TokenLength = 19;
            aTemp.IssueStart = 0;
            aTemp.IssueLength = 0;
            aTemp.ParityEvenPresent = true;
            aTemp.ParityOddPresent = true;
            listKeyFormats.Add(aTemp);
            #endregion

            #region wiegand fixed htyp 35 bit Corporate 1000 - with Corporate format built in Corporate 1000 Cards
            // Wiegand 35 bit - HID Corporate 1000 card format
            aTemp = new KeyFormat();
            aTemp.FormatID = nextFormatID++;
            aTemp.Name = null;
            aTemp.NameLangID = "STR_KEY_FORMAT_WIEGAND_CORP1000";
            aTemp.Description = "35 bit Wiegand HID Corporate 1000 card format";
            aTemp.DisplayInDecimal = true;
            aTemp.ReaderTypeID = eReaderTypeID.Wiegand_2601_format;
            // The Corporate subtype makes KeyCodeAnalyser count one extra even parity bit, leaving
            // 32 data bits for this 35-bit layout.
            aTemp.WiegandSubtypeID = eWiegandSubTypeID.CorporateHID;
            aTemp.StaticKeyFormatID = eStaticKeyFormatID.None;
            aTemp.TotalLength = 35;
            aTemp.FacilityStart = 3;
            aTemp.FacilityLength = 12;
            aTemp.TokenStart = 15;
            aTemp.TokenLength = 20;
            aTemp.IssueStart = 0;
            aTemp.IssueLength = 0;
            aTemp.ParityEvenPresent = true;
            aTemp.ParityOddPresent = true;
            listKeyFormats.Add(aTemp);
            #endregion

            #region wiegand 26 3 Wiegand H10301
            aTemp = new KeyFormat();
            aTemp.FormatID = nextFormatID++;
            aTemp.Name = null;
            aTemp.NameLangID = "STR_KEY_FORMAT_WIEGAND_H10301_W36";
            aTemp.Description = "Wiegand 26 bit format - H10301";
            aTemp.DisplayInDecimal = true;
            aTemp.ReaderTypeID = eReaderTypeID.Wiegand_2601_format;
            aTemp.WiegandSubtypeID = eWiegandSubTypeID.CustomWiegand;
            aTemp.StaticKeyFormatID = eStaticKeyFormatID.None;
            aTemp.TotalLength = 26;
            aTemp.FacilityStart = 2;
            aTemp.FacilityLength = 8;
            aTemp.TokenStart = 10;
            aTemp.TokenLength = 16;
            aTemp.IssueStart = 0;
            aTemp.IssueLength = 0;
            aTemp.ParityEvenPresent = true;
            aTemp.ParityOddPresent = true;
            listKeyFormats.Add(aTemp);
            #endregion
        }
    }
}
