/*
 * Names the keys that the shell stores and reads through DataInteractionService. Each constant's
 * value is its own identifier through nameof, so renaming a constant also renames the key it reads
 * and writes in shell.ini.
 */
namespace ValnoLia.Shell.Constants
{
    /// <summary>
    /// DataInteractionConstants: the keys of shell.ini
    /// </summary>
    public static class DataInteractionConstants
    {
        public const string UrlToLoad = nameof(UrlToLoad);

        public const string UrlToData = nameof(UrlToData);

        public const string UrlToCheckUpdate = nameof(UrlToCheckUpdate);

        public const string Environment = nameof(Environment);

        public const string DeviceID = nameof(DeviceID);

        public const string AccessCode = nameof(AccessCode);

        public const string LocationID = nameof(LocationID);

        public const string RegisterID = nameof(RegisterID);

        public const string PrinterName = nameof(PrinterName);

        public const string CheckEventInterval = nameof(CheckEventInterval);
    }
}
