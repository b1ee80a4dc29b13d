/*
 * Tests how the controller loads, creates and saves the card formats file in the common
 * application data folder. The constructor keeps any existing file's text in memory and deletes
 * the file, so each test starts with no file. Dispose deletes whatever the test wrote and restores
 * the old text. With no file, the six built-in formats come back and nothing is written. A saved
 * list is read back by a new controller. A version 1 file is converted on load. An unreadable
 * file, or one with an unknown version, makes CreateController throw with a specific error ID.
 */
using System;
using System.IO;
using System.Linq;
using SGRAdminReaderLIB;
using Xunit;

namespace WebAdminReader.Tests
{
    /// <summary>
    /// Each test starts with no formats file and puts back whatever file was there before.
    /// </summary>
    public class KeyFormatDatabaseTests : IDisposable
    {
        /// <summary>
        /// Must be the file the library reads, or the tests would neither hide it nor see what the
        /// library writes.
        /// </summary>
        static string m_FormatsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "LorreTor\\OneProxAdmin", "OneProxAdminFormats.xml");
        string m_SavedFormats;

        public KeyFormatDatabaseTests()
        {
            if (File.Exists(m_FormatsFile))
            {
                m_SavedFormats = File.ReadAllText(m_FormatsFile);
                File.Delete(m_FormatsFile);
            }
        }

        public void Dispose()
        {
            // File.Delete raises no error when the file is missing from an existing folder, so a
            // test that wrote nothing still cleans up.
            File.Delete(m_FormatsFile);
            if (m_SavedFormats != null)
            {
                File.WriteAllText(m_FormatsFile, m_SavedFormats);
            }
        }

        [Fact]
        public void AFirstLoadGivesTheSixBuiltInFormats()
        {
            var formats = SGRController.CreateController().GetFormatsList();
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, formats.Select(format => format.FormatID));
            Assert.Equal(new[] { "STR_KEY_FORMAT_PAC_8", "STR_KEY_FORMAT_PAC_16", "STR_KEY_FORMAT_WIEGAND_UNIVERSAL",
                "STR_KEY_FORMAT_WIEGAND_H10304_W37", "STR_KEY_FORMAT_WIEGAND_CORP1000", "STR_KEY_FORMAT_WIEGAND_H10301_W36" },
                formats.Select(format => format.NameLangID));
            // Loading the built-in formats by itself does not create the file.
            Assert.False(File.Exists(m_FormatsFile));
        }

        [Fact]
        public void ASavedNewFormatGetsTheNextIDAndIsReadBack()
        {
            ISGRAdminReaderLIB controller = SGRController.CreateController();
            var formats = controller.CloneFormatsList();
            ISGRKeyFormat newFormat = controller.CreateKeyFormat();
            newFormat.Name = "Site 30 bit";
            formats.Add(newFormat);
            controller.SaveKeyFormats(formats);

            // The save fills in the ID on the same object; there are six built-in formats, so the
            // next free ID is 7.
            Assert.Equal(7, newFormat.FormatID);
            // A new controller reads the file again, so this checks what was written, not what the
            // first controller holds in memory.
            ISGRKeyFormat readBack = SGRController.CreateController().GetFormatsList().Last();
            Assert.Equal(7, readBack.FormatID);
            Assert.Equal("Site 30 bit", readBack.Name);
        }

        [Fact]
        public void AVersion1FileIsUpgraded()
        {
            File.WriteAllText(m_FormatsFile, "<SGRAdminReader FormatsVersion=\"1\" LastUsedFormatID=\"2\"><KeyFormats>" +
                "<KeyFormat><FormatID>2</FormatID><NameLangID>STR_KEY_FORMAT_PAC_16</NameLangID><StaticKeyFormatID>None</StaticKeyFormatID>" +
                "<TotalLength>16</TotalLength><FacilityStart>-1</FacilityStart><FacilityLength>-1</FacilityLength>" +
                "<TokenStart>-1</TokenStart><TokenLength>16</TokenLength><IssueStart>-1</IssueStart><IssueLength>-1</IssueLength></KeyFormat>" +
                "</KeyFormats></SGRAdminReader>");

            ISGRKeyFormat format = SGRController.CreateController().GetFormatsList().Single();
            // The version 1 entry had StaticKeyFormatID None; after the upgrade it is
            // OneProxSmart, its -1 positions become 0 and TokenLength stays 16.
            Assert.Equal(eStaticKeyFormatID.OneProxSmart, format.StaticKeyFormatID);
            Assert.Equal(new[] { 0, 0, 0, 16, 0, 0 }, new[] { format.FacilityStart, format.FacilityLength, format.TokenStart,
                format.TokenLength, format.IssueStart, format.IssueLength });
        }

        [Theory]
        [InlineData("not a formats file", eSGRErrorID.BadFormatsFile)]
        [InlineData("<SGRAdminReader FormatsVersion=\"4\"><KeyFormats /></SGRAdminReader>", eSGRErrorID.WrongVersionFormatsFile)]
        public void AFileThatCannotBeUsedGivesItsError(string contents, eSGRErrorID errorID)
        {
            File.WriteAllText(m_FormatsFile, contents);
            // The error is thrown by CreateController itself, so a bad file stops the controller
            // from being made at all.
            Assert.Equal(errorID, Assert.Throws<SGRAdminReaderException>(() => SGRController.CreateController()).ErrorID);
        }
    }
}
