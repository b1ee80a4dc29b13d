/*
 * Declares the persistence contract that WtaSettings forwards to. It covers named string, int and
 * bool settings, an autostart command stored under a key name, and a read-only product language
 * ID.
 */
using System;

namespace WebAdminReader
{
    public interface ISettingsStore
    {
        void SetRunAtBootup(String keyName, String command);
        String GetRunAtBootup(String keyName);
        int GetProductLanguageID();

        void SaveStringSetting(String name, String value);
        String GetStringSetting(String name);
        void SaveIntSetting(String name, int value);
        int GetIntSetting(String name);
        void SaveBoolSetting(String name, bool value);
        bool GetBoolSetting(String name);
    }
}
