/*
 * Exposes the application's settings as typed properties over an ISettingsStore, with one shared
 * instance reachable through the static Settings property. The constructor registers itself as
 * that instance, so the store must be supplied once before any code reads Settings. Each property
 * forwards through a private helper to the matching store method under a fixed value name, so the
 * store decides the defaults for unset values. Window title fragments come from a copy of a
 * default list, with a user-saved fragment laid over it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace WebAdminReader
{
    class WtaSettings
    {
        private ISettingsStore m_Store;
        private static WtaSettings _Settings;
        public static WtaSettings Settings
        {
            get
            {
                return _Settings;
            }
            set
            {
                _Settings = value;
            }
        }

        /// <summary>
        /// Assembly name of the running program, used as the value name of this application's
        /// autostart entry.
        /// </summary>
        static String APP_NAME = Assembly.GetExecutingAssembly().GetName().Name;

        public string RunAppAtBootup
        {
            get 
            { 
                return m_Store.GetRunAtBootup(APP_NAME);
            }
            set 
            { 
                m_Store.SetRunAtBootup(APP_NAME, value); 
            }
        }

        public int ProductLanguageID
        {
            get
            {
                return m_Store.GetProductLanguageID();
            }
        }

        public string SerialPortName
        {
            get { return GetStringValue("SerialPortName"); }
            set { SaveStringValue("SerialPortName", value); }
        }

        internal const string WEB_WINDOW_NAME_PORTION = "<<<";

        /// <summary>
        /// Default title fragments, kept as an instance field. Index 0 is the entry a saved
        /// WindowNamePortion replaces, so the order matters.
        /// </summary>
        internal String[] DEFAULT_WINDOW_PORTION_NAMES = (new string[] { WEB_WINDOW_NAME_PORTION, "iWELRENIX - KEYS" });

        public int CardFormatID
        {
            get { return GetIntValue("CardFormatID"); }
            set { SaveIntValue("CardFormatID", value); }
        }

        public bool DisplayKeycodeLocally
        {
            get { return GetBoolValue("DisplayKeycodeLocally"); }
            set { SaveBoolValue("DisplayKeycodeLocally", value); }
        }

        public bool KeycodeToClipboard
        {
            get { return GetBoolValue("KeycodeToClipboard"); }
            set { SaveBoolValue("KeycodeToClipboard", value); }
        }

        public String KeycodeFilePath
        {
            get { return GetStringValue("KeycodeFilePath"); }
            set { SaveStringValue("KeycodeFilePath", value); }
        }

        public bool InDiagnosticsMode
        {
            get { return GetBoolValue("InDiagnosticsMode"); }
            set { SaveBoolValue("InDiagnosticsMode", value); }
        }

        /// <summary>
        /// No setter exists for this flag or for HashKeycode, so this class can only read them.
        /// </summary>
        public bool InhibitKeycodePrefixing
        {
            get { return GetBoolValue("InhibitKeycodePrefixing"); }
        }

        public bool HashKeycode
        {
            get { return GetBoolValue("HashKeycode"); }
        }

        public string[] GetWindowNamePortions()
        {
            return _GetWindowNamePortions();
        }

        public void SetWindowNamePortion(String value)
        {
            SaveStringValue("WindowNamePortion", value);
        }

        internal WtaSettings(ISettingsStore store)
        {
            // A second construction throws while an instance is registered; setting Settings to
            // null first allows a new one.
            if (_Settings != null)
            {
                throw new Exception("WebAdminReader - internal fault - Settings should be singleton.");
            }
            m_Store = store;
            _Settings = this;
        }

        string GetStringValue(string name)
        {
            return m_Store.GetStringSetting(name);
        }

        void SaveStringValue(string name, string value)
        {
            m_Store.SaveStringSetting(name, value);
        }

        int GetIntValue(string name)
        {
            return m_Store.GetIntSetting(name);
        }

        void SaveIntValue(string name, int value)
        {
            m_Store.SaveIntSetting(name, value);
        }

        bool GetBoolValue(string name)
        {
            return m_Store.GetBoolSetting(name);
        }

        void SaveBoolValue(string name, bool value)
        {
            m_Store.SaveBoolSetting(name, value);
        }

        String[] _GetWindowNamePortions()
        {
            // Example: with "Admin" saved, the result is {"Admin", second default}; with nothing
            // or an empty string saved, both defaults come back unchanged. Cloning keeps
            // DEFAULT_WINDOW_PORTION_NAMES intact between calls.
            String[] windowPortionNames = (String[])DEFAULT_WINDOW_PORTION_NAMES.Clone();
            String userDefinedWindowNamePortion = GetStringValue("WindowNamePortion");
            if (!String.IsNullOrEmpty(userDefinedWindowNamePortion))
            {
                windowPortionNames[0] = userDefinedWindowNamePortion;
            }
            return windowPortionNames;
        }
    }
}
