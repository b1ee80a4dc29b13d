namespace SGRAdminReaderLIB
{
    /// <summary>
    /// Steps a database one version at a time, so a version 1 file passes through both steps.
    /// </summary>
    public static class DatabaseUpgrade
    {
        public static void Upgrade(KeyFormatDatabase keyFormatDB, int thisBuildFormatsVersion)
        {
            // The steps are chained: after this one the version is 2, so the next check also runs.
            if ((keyFormatDB.m_FormatsVersion == 1) && (thisBuildFormatsVersion > 1))
            {
                UpgradeFromVersion1To2(keyFormatDB);
            }

            if ((keyFormatDB.m_FormatsVersion == 2) && (thisBuildFormatsVersion > 2))
            {
                UpgradeFromVersion2To3(keyFormatDB);
            }
            
            // Cannot do any more upgrades - so who knows what version the external file is
            if (keyFormatDB.m_FormatsVersion != thisBuildFormatsVersion)
            {
                throw new SGRAdminReaderException(eSGRErrorID.WrongVersionFormatsFile);
            }
        }

        #region upgrade from formats version 1 to version 2
        static void UpgradeFromVersion1To2(KeyFormatDatabase keyFormatDB)
        {
            // Format 1 stored Formats without populating the Static Key Format enumeration
            // so do that now.

            foreach (KeyFormat format in keyFormatDB.m_KeyFormats)
            {
                // Older files lacked the static format ID, so it is recovered from the other
                // fields.
                format.StaticKeyFormatID = StaticKeyFormats.Identify(format);
            }

            keyFormatDB.m_FormatsVersion = 2;
        }
        #endregion

        #region upgrade from formats version 2 to version 3
        static void UpgradeFromVersion2To3(KeyFormatDatabase keyFormatDB)
        {
            // Format 2 stored Formats with minus 1 (or some other negative value) for fields NOT USED,
            // the new format uses a consistent definition for fields NOT USED - they shall be zero
            // valid start model for masking parity is 1 not zero

            foreach (KeyFormat format in keyFormatDB.m_KeyFormats)
            {
                // Each negative start or length becomes zero, which now means the field is not
                // used.
                if (format.TokenStart < 0)
                {
                    format.TokenStart = 0;
                }
                if (format.TokenLength < 0)
                {
                    format.TokenLength = 0;
                }

                if (format.FacilityStart < 0)
                {
                    format.FacilityStart = 0;
                }
                if (format.FacilityLength < 0)
                {
                    format.FacilityLength = 0;
                }

                if (format.IssueStart < 0)
                {
                    format.IssueStart = 0;
                }
                if (format.IssueLength < 0)
                {
                    format.IssueLength = 0;
                }
            }

            keyFormatDB.m_FormatsVersion = 3;
        }
        #endregion
    }
}
