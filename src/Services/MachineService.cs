/*
 * Reads hardware details from WMI in the local root\CIMV2 namespace. GetMachineUUID reads the UUID
 * of Win32_ComputerSystemProduct. RunQuery runs any WQL query and returns one property of the
 * first row. GetMappedPortNumber builds a Win32_SerialPort query from a device caption, runs it
 * through RunQuery, and turns the matching DeviceID into a COM port number, or -1.
 */
namespace ValnoLia.Shell.Services
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Text.RegularExpressions;

    /// <summary>
    /// MachineService
    /// </summary>
    public static class MachineService
    {
        /// <summary>
        /// GetMachineUUID
        /// </summary>
        /// <returns>string</returns>
        public static string GetMachineUUID()
        {
            const string scope = "localhost";
            string deviceID = string.Empty;

            var managementScope = new ManagementScope($"\\\\{scope}\\root\\CIMV2", null);
            // Connection failures are not caught here and reach the caller.
            managementScope.Connect();

            var query = new ObjectQuery("SELECT UUID FROM Win32_ComputerSystemProduct");

            using (var searcher = new ManagementObjectSearcher(managementScope, query))
            using (var results = searcher.Get())
            {
                // If several rows come back, the last one's UUID wins; with none, the result stays
                // empty.
                foreach (var o in results)
                {
                    var mObject = (ManagementObject)o;
                    deviceID = (string)mObject["UUID"];
                }
            }

            return deviceID;
        }

        /// <summary>
        /// RunQuery
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="wql">wql</param>
        /// <param name="key">key</param>
        /// <returns>object</returns>
        internal static T RunQuery<T>(string wql, string key)
        {
            const string scope = "localhost";
            var managementScope = new ManagementScope($"\\\\{scope}\\root\\CIMV2");

            var query = new ObjectQuery(wql);

            try
            {
                using (var searcher = new ManagementObjectSearcher(managementScope, query))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    // No rows gives default(T), which is null for string.
                    if (results.Count == 0)
                    {
                        return default(T);
                    }

                    var r = results.Cast<ManagementObject>().FirstOrDefault();
                    // The property is cast directly to T, so a type mismatch throws
                    // InvalidCastException, which is not wrapped below.
                    return (T)r[key];
                }
            }
            catch (ManagementException wmiException)
            {
                // Only WMI errors are wrapped, and the original is kept as the inner exception.
                throw new Exception("Error processing WQL", wmiException);
            }
        }

        /// <summary>
        /// GetMappedPortNumber
        /// </summary>
        /// <param name="deviceCaption">deviceCaption</param>
        /// <returns>int</returns>
        public static int GetMappedPortNumber(string deviceCaption)
        {
            // Backslashes are doubled and single quotes escaped so the caption fits inside the
            // quoted LIKE pattern. A null caption becomes empty, which matches every serial port,
            // and then the first row is used.
            var caption = (deviceCaption ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");

            var searchResult = RunQuery<string>(
                "select * from Win32_SerialPort where Caption like '%" + caption + "%'",
                "DeviceID");

            if (string.IsNullOrWhiteSpace(searchResult))
            {
                searchResult = RunQuery<string>(
                    "select * from Win32_SerialPort where Caption like '%" + caption + "%'",
                    "DeviceID");
            }

            if (!string.IsNullOrWhiteSpace(searchResult))
            {
                // The greedy prefix makes the last COM followed by digits win, and IgnoreCase also
                // accepts lowercase; for DeviceID COM7 the group is 7.
                var regex = new Regex(
                    @".*COM(?<PORT>\d+)",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Compiled |
                    RegexOptions.Singleline |
                    RegexOptions.IgnorePatternWhitespace |
                    RegexOptions.ExplicitCapture);
                var match = regex.Match(searchResult);

                if (match.Success)
                {
                    var port = Convert.ToInt32(match.Groups["PORT"].Value);
                    // COM0 is mapped to -1, the same value returned when nothing matches.
                    if (port == 0)
                    {
                        port = -1;
                    }

                    return port;
                }

                return -1;
            }

            return -1;
        }
    }
}
