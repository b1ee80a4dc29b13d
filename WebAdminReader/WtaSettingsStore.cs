/*
 * Implements ISettingsStore on the Windows registry. Named settings are values under one per-user
 * key, the autostart command sits under the current user's Run key, and the language ID is read
 * from a machine-wide key. Readers fall back to null, -1, 0 or false when a key or value is
 * missing or has an unexpected type. The save methods let registry errors reach the caller.
 */
using System;
using Microsoft.Win32;

namespace WebAdminReader
{
    class WtaSettingsStore : ISettingsStore
    {
        static string m_strKeyPrefix = @"Software\WELRENIX International\EKA\WebAdminReader";
        static string m_strBootupKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        static string m_strProductLanguageKey = @"Software\WELRENIX International\EKA";
        static string m_strProductLanguageIDValueName = "ProductLanguageID";

        #region ISettingsStore
        /// <summary>
        /// A null command deletes the autostart value; deleting a value that is not there does
        /// nothing. All errors are swallowed.
        /// </summary>
        public void SetRunAtBootup(string keyName, string command)
        {
            try
            {
                // CreateSubKey opens the Run key writable and creates it if absent; OpenSubKey
                // without a writable flag would give a read-only key that SetValue rejects.
                RegistryKey productRegKey = Registry.CurrentUser.CreateSubKey(m_strBootupKey);
                if (productRegKey != null)
                {
                    if (command != null)
                    {
                        productRegKey.SetValue(keyName, command, RegistryValueKind.String);
                    }
                    else
                    {
                        productRegKey.DeleteValue(keyName, false);
                    }

                    productRegKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public string GetRunAtBootup(string keyName)
        {
            String command = null;
            try
            {
                RegistryKey productRegKey = Registry.CurrentUser.OpenSubKey(m_strBootupKey);
                if (productRegKey != null)
                {
                    // A value stored as anything other than a string reads as null.
                    command = productRegKey.GetValue(keyName) as String;
                    productRegKey.Close();
                }
            }
            catch (Exception)
            {
            }
            return command;
        }

        public int GetProductLanguageID()
        {
            Int32 languageID = 0;
            try
            {
                RegistryKey productRegKey = Registry.LocalMachine.OpenSubKey(m_strProductLanguageKey);
                if (productRegKey != null)
                {
                    // The as Int32? conversion turns both a missing value and a non-DWORD value
                    // into null, so either falls back to 0.
                    languageID = (productRegKey.GetValue(m_strProductLanguageIDValueName) as Int32?) ?? 0;
                    productRegKey.Close();
                }
            }
            catch (Exception)
            {
            }
            return languageID;
        }

        public void SaveStringSetting(string name, string value)
        {
            // There is no try here, so a failure to create or write the key propagates to the
            // caller.
            RegistryKey storeKey = Registry.CurrentUser.CreateSubKey(m_strKeyPrefix);
            storeKey.SetValue(name, value, RegistryValueKind.String);
            storeKey.Close();
        }

        public String GetStringSetting(string name)
        {
            String value = null;
            RegistryKey storeKey = Registry.CurrentUser.OpenSubKey(m_strKeyPrefix, false);
            if (storeKey != null)
            {
                try
                {
                    // A non-string value throws InvalidCastException here and is reported as null.
                    value = (String)storeKey.GetValue(name);
                }
                catch (Exception)
                {
                }
                storeKey.Close();
            }
            return value;
        }

        public void SaveIntSetting(string name, int value)
        {
            RegistryKey storeKey = Registry.CurrentUser.CreateSubKey(m_strKeyPrefix);
            storeKey.SetValue(name, value, RegistryValueKind.DWord);
            storeKey.Close();
        }

        public int GetIntSetting(string name)
        {
            // -1 is returned when the key or value is missing or is not a DWORD, because unboxing
            // null or a string throws and the catch keeps -1. Example: a value written as the
            // string "5" reads as -1.
            int value = -1;
            RegistryKey storeKey = Registry.CurrentUser.OpenSubKey(m_strKeyPrefix, false);
            if (storeKey != null)
            {
                try
                {
                    value = (int)storeKey.GetValue(name);
                }
                catch (Exception)
                {
                }
                storeKey.Close();
            }
            return value;
        }

        public void SaveBoolSetting(string name, bool value)
        {
            RegistryKey storeKey = Registry.CurrentUser.CreateSubKey(m_strKeyPrefix);
            // With no kind given, the registry stores a bool as the string "True" or "False",
            // which GetBoolSetting reads back through GetStringSetting.
            storeKey.SetValue(name, value);
            storeKey.Close();
        }

        public bool GetBoolSetting(string name)
        {
            // A missing value gives null, which converts to false. Text other than True or False
            // in any case makes Convert.ToBoolean throw FormatException, and that reaches the
            // caller.
            return Convert.ToBoolean(GetStringSetting(name));
        }
        #endregion ISettingsStore
    }
}
