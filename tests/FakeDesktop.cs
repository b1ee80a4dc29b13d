/*
 * Test doubles for the system and settings interfaces. FakeDesktop uses handles 1 to N for its
 * windows, with handle h reading m_Titles[h - 1], and puts the desktop at handle 1000. GW_CHILD
 * asked of the desktop gives handle 1, GW_HWNDNEXT steps to the next handle, and the walk ends
 * with 0 after the last title. Typed keys are recorded against the handle last made foreground.
 * MemorySettingsStore keeps every setting in one dictionary keyed by name.
 */
using System.Collections.Generic;
using System.Text;

namespace WebAdminReader.Tests
{
    /// <summary>
    /// Windows by title, top to bottom; a title starting with "~" is a hidden window. Records what
    /// is typed as "title|keys".
    /// </summary>
    internal class FakeDesktop : ISystemCalls
    {
        /// <summary>
        /// Stays apart from the window handles as long as there are fewer than 1000 titles.
        /// </summary>
        const int DesktopHandle = 1000;
        string[] m_Titles;
        /// <summary>
        /// A foreground window must be set before keys are typed, because handle 0 would index
        /// m_Titles[-1].
        /// </summary>
        int m_Foreground;
        internal List<string> Typed = new List<string>();

        internal FakeDesktop(params string[] titles)
        {
            m_Titles = titles;
        }

        /// <summary>
        /// Returns 0 for every query, so no window is ever found by class or title.
        /// </summary>
        public int WtaFindWindow(string className, string windowName) { return 0; }
        public void WtaSetForegroundWindow(int handle) { m_Foreground = handle; }
        public void WtaGetWindowText(int handle, StringBuilder stringBuilder, int maxCount) { stringBuilder.Append(m_Titles[handle - 1]); }
        public bool WtaWindowIsVisible(int handle) { return !m_Titles[handle - 1].StartsWith("~"); }
        public int WtaGetDesktopWindow() { return DesktopHandle; }
        public void WtaSendKeyStrokes(string keycodeString) { Typed.Add(m_Titles[m_Foreground - 1] + "|" + keycodeString); }

        public int WtaGetWindow(int handle, int command)
        {
            // With three titles, GetWindow(1000, GW_CHILD) gives 1 and GetWindow(3, GW_HWNDNEXT)
            // gives 4, which the next line turns into 0; any other command or handle gives 0.
            int next = (command == NativeWin32.GW_CHILD && handle == DesktopHandle) ? 1 : (command == NativeWin32.GW_HWNDNEXT ? handle + 1 : 0);
            return next <= m_Titles.Length ? next : 0;
        }
    }

    /// <summary>
    /// Settings held in memory, with the registry store's defaults: -1 for a missing number.
    /// </summary>
    internal class MemorySettingsStore : ISettingsStore
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();

        object Get(string name) { object value; return m_Values.TryGetValue(name, out value) ? value : null; }
        /// <summary>
        /// Boot entries share the dictionary with the other settings, and the "Run:" prefix keeps
        /// their names apart.
        /// </summary>
        public void SetRunAtBootup(string keyName, string command) { m_Values["Run:" + keyName] = command; }
        public string GetRunAtBootup(string keyName) { return (string)Get("Run:" + keyName); }
        public int GetProductLanguageID() { return 0; }
        public void SaveStringSetting(string name, string value) { m_Values[name] = value; }
        public string GetStringSetting(string name) { return (string)Get(name); }
        public void SaveIntSetting(string name, int value) { m_Values[name] = value; }
        /// <summary>
        /// A missing name gives -1 here, or false for a bool; a name saved with a different type
        /// makes the cast throw.
        /// </summary>
        public int GetIntSetting(string name) { return (int)(Get(name) ?? -1); }
        public void SaveBoolSetting(string name, bool value) { m_Values[name] = value; }
        public bool GetBoolSetting(string name) { return (bool)(Get(name) ?? false); }
    }
}
