/*
 * Works out a printer's state from WMI Win32_Printer properties. The checks run in a fixed order:
 * presence, then the out-of-paper error state (4), then the offline flag. A printer that is both
 * out of paper and offline therefore reports OutOfPaper.
 */
namespace B2B.Shell.Printers
{
    using System;
    using B2B.Shell.Printers.Models;
    using ValnoLia.Shell.Services;

    /// <summary>
    /// PrinterIntegration
    /// </summary>
    public static class PrinterIntegration
    {
        private const int NoPaperErrorState = 4;

        /// <summary>
        /// GetStatusOfPrinter: reads the printer's state from WMI
        /// </summary>
        /// <param name="printerName">the printer's name, or null for the default printer</param>
        /// <returns>PrinterStatusCode</returns>
        public static PrinterStatusCode GetStatusOfPrinter(string printerName)
        {
            // Backslashes are doubled before quotes are escaped, so a name like \\srv\P1 becomes
            // \\\\srv\\P1 inside the WQL literal. Escaping the quotes first would have their new
            // backslashes doubled too.
            var query = "SELECT * FROM Win32_Printer WHERE " + (printerName == null
                ? "Default = TRUE"
                : "Name = '" + printerName.Replace("\\", "\\\\").Replace("'", "\\'") + "'");

            // The same query runs once per property read. When no instance carries a Name, no
            // printer matched, and the other two reads are skipped.
            if (MachineService.RunQuery<string>(query, "Name") == null)
            {
                return PrinterStatusCode.NotFound;
            }

            // Convert.ToInt32 turns a null result into 0, so a missing error state does not count
            // as out of paper.
            if (Convert.ToInt32(MachineService.RunQuery<object>(query, "DetectedErrorState")) == NoPaperErrorState)
            {
                return PrinterStatusCode.OutOfPaper;
            }

            // Convert.ToBoolean turns a null result into false, so a missing WorkOffline reads as
            // Ok.
            return Convert.ToBoolean(MachineService.RunQuery<object>(query, "WorkOffline"))
                ? PrinterStatusCode.Offline
                : PrinterStatusCode.Ok;
        }
    }
}
