// Stand-in for WMI (System.Management), which Mono does not implement: only the members that
// MachineService calls. The instances of each WMI class come from the JSON file that the
// environment variable WMI_INSTANCES names, as { "Win32_Printer": [ { "Name": "...", ... } ] };
// no variable or no file: no instances. A query takes the instances of its FROM class that pass
// its WHERE, in the forms the shell writes: Prop like '%…%', Prop = '…' and Prop = TRUE.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// ConnectionOptions
    /// </summary>
    public class ConnectionOptions
    {
    }

    /// <summary>
    /// ManagementScope
    /// </summary>
    public class ManagementScope
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementScope"/> class.
        /// </summary>
        /// <param name="path">path</param>
        public ManagementScope(string path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementScope"/> class.
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="options">options</param>
        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        /// <summary>
        /// Connect
        /// </summary>
        public void Connect()
        {
        }
    }

    /// <summary>
    /// ObjectQuery
    /// </summary>
    public class ObjectQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectQuery"/> class.
        /// </summary>
        /// <param name="queryString">queryString</param>
        public ObjectQuery(string queryString)
        {
            this.QueryString = queryString;
        }

        internal string QueryString { get; }
    }

    /// <summary>
    /// ManagementException
    /// </summary>
    public class ManagementException : Exception
    {
    }

    /// <summary>
    /// ManagementObject
    /// </summary>
    public class ManagementObject
    {
        private readonly JObject properties;

        internal ManagementObject(JObject properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// The value of a property, or null.
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        /// <returns>object</returns>
        public object this[string propertyName] => (this.properties[propertyName] as JValue)?.Value;
    }

    /// <summary>
    /// ManagementObjectCollection
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        /// <summary>
        /// Count
        /// </summary>
        public int Count => this.objects.Count;

        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns>enumerator</returns>
        public IEnumerator GetEnumerator() => this.objects.GetEnumerator();
    }

    /// <summary>
    /// ManagementObjectSearcher
    /// </summary>
    public class ManagementObjectSearcher
    {
        private static readonly Regex Wql = new Regex(
            @"\bfrom\s+(?<class>\w+)(\s+where\s+(?<property>\w+)\s*(?<op>=|like)\s*('(?<text>(\\.|[^'\\])*)'|(?<word>\w+)))?",
            RegexOptions.IgnoreCase);

        private readonly ObjectQuery query;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementObjectSearcher"/> class.
        /// </summary>
        /// <param name="scope">scope</param>
        /// <param name="query">query</param>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// The instances that the query selects.
        /// </summary>
        /// <returns>ManagementObjectCollection</returns>
        public ManagementObjectCollection Get()
        {
            var match = Wql.Match(this.query.QueryString);
            if (!match.Success)
            {
                throw new ManagementException();
            }

            var file = Environment.GetEnvironmentVariable("WMI_INSTANCES");
            var instances = !string.IsNullOrEmpty(file) && File.Exists(file)
                ? JObject.Parse(File.ReadAllText(file))[match.Groups["class"].Value]?.Children<JObject>() ?? Enumerable.Empty<JObject>()
                : Enumerable.Empty<JObject>();

            if (match.Groups["property"].Success)
            {
                var value = match.Groups["text"].Success
                    ? Regex.Replace(match.Groups["text"].Value, @"\\(.)", "$1")
                    : match.Groups["word"].Value;
                var pattern = "^" + Regex.Escape(value) + "$";
                if (match.Groups["op"].Value.Equals("like", StringComparison.OrdinalIgnoreCase))
                {
                    pattern = pattern.Replace("%", ".*").Replace("_", ".");
                }

                instances = instances.Where(i => Regex.IsMatch(
                    Convert.ToString((i[match.Groups["property"].Value] as JValue)?.Value, CultureInfo.InvariantCulture),
                    pattern,
                    RegexOptions.IgnoreCase | RegexOptions.Singleline));
            }

            return new ManagementObjectCollection(instances.Select(i => new ManagementObject(i)).ToList());
        }
    }
}
