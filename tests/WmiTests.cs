/*
 * Tests MachineService and PrinterIntegration against a JSON file of Win32 class instances. The
 * constructor writes that file to the temp folder and sets WMI_INSTANCES to its path. The tests
 * then check the machine UUID, serial port numbers looked up by part of a caption, and printer
 * status codes.
 */
namespace ValnoLia.Shell.Tests
{
    using System;
    using System.IO;
    using B2B.Shell.Printers;
    using B2B.Shell.Printers.Models;
    using ValnoLia.Shell.Services;
    using Xunit;

    public class WmiTests
    {
        public WmiTests()
        {
            // xUnit creates a new instance for each test, so the file and the variable are set
            // again before every test.
            UseTestWmi();
        }

        /// <summary>Points the WMI stand-in at a file holding the tests' instances.</summary>
        internal static void UseTestWmi()
        {
            var file = Path.Combine(Path.GetTempPath(), "wmi-instances.json");
            // The string is verbatim, so the backslash escapes pass through to the JSON text
            // unchanged.
            File.WriteAllText(file, @"{
                'Win32_ComputerSystemProduct': [ { 'UUID': '4C4C4544-0042' } ],
                'Win32_SerialPort': [
                    { 'Caption': 'Cash Acceptor\'s \\USB (COM12)', 'DeviceID': 'COM12' },
                    { 'Caption': 'Null Port', 'DeviceID': 'COM0' } ],
                'Win32_Printer': [
                    { 'Name': 'Ready', 'Default': false, 'DetectedErrorState': 0, 'WorkOffline': false },
                    { 'Name': 'NoPaper', 'Default': false, 'DetectedErrorState': 4, 'WorkOffline': false },
                    { 'Name': 'Away', 'Default': false, 'DetectedErrorState': 0, 'WorkOffline': true },
                    { 'Name': 'Main', 'Default': true, 'DetectedErrorState': 4, 'WorkOffline': false } ]
            }");
            Environment.SetEnvironmentVariable("WMI_INSTANCES", file);
        }

        [Fact]
        public void MachineUUIDIsTheComputerSystemProductUUID()
        {
            Assert.Equal("4C4C4544-0042", MachineService.GetMachineUUID());
        }

        /// <summary>
        /// "Acceptor's \\USB" is a part of the COM12 caption, which gives 12. "Scanner" matches no
        /// caption. "Null Port" matches the COM0 entry, yet -1 is still expected.
        /// </summary>
        [Theory]
        [InlineData("Acceptor's \\USB", 12)]
        [InlineData("Scanner", -1)]
        [InlineData("Null Port", -1)]
        public void MappedPortNumberIsFoundByPartOfTheCaption(string caption, int port)
        {
            Assert.Equal(port, MachineService.GetMappedPortNumber(caption));
        }

        /// <summary>
        /// A null name expects OutOfPaper, the state of Main, which is the only printer with
        /// Default true and has DetectedErrorState 4. Away has no error state but is WorkOffline,
        /// and Missing is not listed at all.
        /// </summary>
        [Theory]
        [InlineData("Ready", PrinterStatusCode.Ok)]
        [InlineData("NoPaper", PrinterStatusCode.OutOfPaper)]
        [InlineData("Away", PrinterStatusCode.Offline)]
        [InlineData("Missing", PrinterStatusCode.NotFound)]
        [InlineData(null, PrinterStatusCode.OutOfPaper)]
        public void PrinterStatusComesFromTheNamedOrDefaultPrinter(string printerName, PrinterStatusCode status)
        {
            Assert.Equal(status, PrinterIntegration.GetStatusOfPrinter(printerName));
        }
    }
}
