/*
 * A command-line front end to the reader library. Main creates one controller, picks a command
 * from the first argument and passes the controller to a helper, which calls the library and
 * prints what it returns. An unknown command prints the usage text and exits with 1, and so does a
 * command given too few arguments, because its missing argument throws IndexOutOfRangeException.
 * The addformat command copies the format list, appends one new format and saves the whole list.
 * The read command keeps the process on the console while the callback given to CreateAdminReader
 * prints each code.
 */
using System;
using System.Collections.Generic;
using SGRAdminReaderLIB;

namespace SGRAdminReaderExample
{
    /// <summary>
    /// A short example of the library for its callers: each command goes through
    /// SGRController.CreateController() and prints what the library computes.
    /// </summary>
    static class Program
    {
        const string m_Usage = @"usage: mono SGRAdminReaderExample.exe COMMAND
  formats                                     list the card formats
  analyse CODE PACStandard|PAC64 FORMAT_ID    split a code into facility, token and issue parts
  convert SERIAL_NUMBER                       convert a smart-card serial number
  addformat NAME TOTAL_LENGTH FACILITY_START FACILITY_LENGTH TOKEN_START TOKEN_LENGTH none|even|odd|both
                                              add a custom Wiegand format and print its ID
  read PORT                                   print each card read; Enter shows the last again, q ends";

        static int Main(string[] args)
        {
            ISGRAdminReaderLIB controller = SGRController.CreateController();
            try
            {
                // With no arguments the switch sees the empty string, which falls to the default
                // case and prints the usage text.
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "formats": ListFormats(controller); break;
                    // If the name is not a member of eSGRBasicTokenType, Enum.Parse throws
                    // ArgumentException, and a bad number makes int.Parse throw FormatException;
                    // neither is caught below.
                    case "analyse": Analyse(controller, args[1], (eSGRBasicTokenType)Enum.Parse(typeof(eSGRBasicTokenType), args[2]), int.Parse(args[3])); break;
                    case "convert": Console.WriteLine(controller.ConvertSmartCardSerialNumber(args[1])); break;
                    case "addformat": AddFormat(controller, args); break;
                    case "read": Read(controller, args[1]); break;
                    default: Console.Error.WriteLine(m_Usage); return 1;
                }
            }
            catch (IndexOutOfRangeException)
            {
                // Reached when a command reads an argument that was not given; for example, "read"
                // with no PORT fails on args[1].
                Console.Error.WriteLine(m_Usage);
                return 1;
            }
            return 0;
        }

        static void ListFormats(ISGRAdminReaderLIB controller)
        {
            foreach (ISGRKeyFormat format in controller.GetFormatsList())
            {
                // The format ID is right-aligned in 3 characters and the name left-aligned in 36,
                // with NameLangID used when Name is null.
                Console.WriteLine("{0,3}  {1,-36} {2}", format.FormatID, format.Name ?? format.NameLangID, format.Description);
            }
        }

        static void Analyse(ISGRAdminReaderLIB controller, string code, eSGRBasicTokenType tokenType, int formatID)
        {
            KeyCodeParts parts = controller.AnalyseTokenCode(code, tokenType, formatID);
            // A null result is taken to mean that no format has that ID.
            if (parts == null)
            {
                Console.WriteLine("No format with ID {0}.", formatID);
                return;
            }
            Console.WriteLine("facility: {0}  token: {1}  issue: {2}", parts.FacilityCodeString, parts.TokenCodeString, parts.IssuePartString);
        }

        /// <summary>
        /// Edits a copy of the list, as an editor would, and saves it whole; the library gives the
        /// new format the next free ID.
        /// </summary>
        static void AddFormat(ISGRAdminReaderLIB controller, string[] args)
        {
            // SaveKeyFormats takes the whole list, so the existing formats are copied and kept
            // next to the new one.
            List<ISGRKeyFormat> formats = controller.CloneFormatsList();
            ISGRKeyFormat format = controller.CreateKeyFormat();
            format.Name = args[1];
            format.ReaderTypeID = eReaderTypeID.Wiegand_2601_format;
            format.WiegandSubtypeID = eWiegandSubTypeID.CustomWiegand;
            format.DisplayInDecimal = true;
            format.TotalLength = int.Parse(args[2]);
            format.FacilityStart = int.Parse(args[3]);
            format.FacilityLength = int.Parse(args[4]);
            format.TokenStart = int.Parse(args[5]);
            format.TokenLength = int.Parse(args[6]);
            // "both" sets both parity flags, while "none" or any other word leaves both false.
            format.ParityEvenPresent = (args[7] == "even" || args[7] == "both");
            format.ParityOddPresent = (args[7] == "odd" || args[7] == "both");
            formats.Add(format);
            controller.SaveKeyFormats(formats);
            // FormatID is read only after the save, which assigns it; with just the six built-in
            // formats this prints 7.
            Console.WriteLine("Added format {0}.", format.FormatID);
        }

        static void Read(ISGRAdminReaderLIB controller, string portName)
        {
            // Set to null first so the lambda can capture the variable and use the reader once
            // CreateAdminReader has returned it.
            ISGRAdminReader reader = null;
            reader = controller.CreateAdminReader(portName, (code, tokenType) =>
                Console.WriteLine("{0} {1}  read buffer: {2}", code, tokenType, reader.GetReadBuffer().Replace("\x02", "<STX>")));
            Console.WriteLine("Reading {0}: Enter shows the last code again, q ends.", portName);
            string line;
            // ReadLine returns null at the end of input, so a closed stdin ends the loop just as
            // "q" does; any other line, an empty one included, shows the last code again.
            while ((line = Console.ReadLine()) != null && line != "q")
            {
                reader.RedisplayLastKeyCode();
            }
            reader.Dispose();
        }
    }
}
