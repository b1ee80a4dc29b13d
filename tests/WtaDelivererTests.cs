/*
 * These tests check which desktop window gets a read keycode and in what form. Each test builds a
 * fake desktop from a list of window titles and sends "58-23675" through a WtaDeliverer in the
 * Wiegand universal format. It then compares what was typed, where each entry is a window title
 * and its typed text joined by a bar.
 */
using SGRAdminReaderLIB;
using Xunit;

namespace WebAdminReader.Tests
{
    public class WtaDelivererTests
    {
        MemorySettingsStore m_Store = new MemorySettingsStore();
        ISGRKeyFormat m_WiegandUniversal = StaticKeyFormats.Create(eStaticKeyFormatID.WiegandUniversal, 3);

        /// <summary>
        /// Settings are held in a static, so each test sets up a fresh settings object backed by
        /// its own memory store; the later tests read it back through WtaSettings.Settings.
        /// </summary>
        public WtaDelivererTests()
        {
            WtaSettings.Settings = null;
            new WtaSettings(m_Store);
        }

        FakeDesktop Deliver(params string[] titles)
        {
            FakeDesktop desktop = new FakeDesktop(titles);
            new WtaDeliverer(desktop).SendKeyCode("58-23675", m_WiegandUniversal);
            return desktop;
        }

        [Fact]
        public void TheFirstVisibleWebWindowGetsTheCodeWrappedWithTheFormat()
        {
            FakeDesktop desktop = Deliver("~Hidden <<<", "Editor", "Portal <<< login", "iWELRENIX - KEYS");
            // The hidden-marked title and "Editor" are skipped, and the web window is chosen over
            // the keys window listed after it; its code is wrapped in the marker characters shown.
            Assert.Equal(new[] { "Portal <<< login|\u0081" + "2\u0082" + "58-23675\u0083" }, desktop.Typed);
        }

        [Fact]
        public void TheKeysWindowOrInhibitedPrefixingGetsThePlainCode()
        {
            // With the keys window listed before the web window, the keys window wins and gets the
            // code unwrapped.
            Assert.Equal(new[] { "iWELRENIX - KEYS|58-23675" }, Deliver("Editor", "iWELRENIX - KEYS", "Portal <<< login").Typed);

            // Saved straight into the store after the settings object was made, the flag still
            // takes effect on the next delivery.
            m_Store.SaveBoolSetting("InhibitKeycodePrefixing", true);
            Assert.Equal(new[] { "Portal <<< login|58-23675" }, Deliver("Portal <<< login").Typed);
        }

        [Fact]
        public void ASavedWindowNamePortionTakesThePlaceOfTheWebPortion()
        {
            WtaSettings.Settings.SetWindowNamePortion("Site Login");
            Assert.Equal(new[] { "Site Login|58-23675" }, Deliver("Portal <<< login", "Site Login").Typed);
        }

        [Fact]
        public void NoMatchingWindowGetsNothing()
        {
            Assert.Empty(Deliver("Editor", "Terminal").Typed);
        }
    }
}
