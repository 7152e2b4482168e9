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

    public class ConnectionOptions
    {
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }

        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        public void Connect()
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            this.QueryString = queryString;
        }

        internal string QueryString { get; }
    }

    public class ManagementException : Exception
    {
    }

    public class ManagementObject
    {
        private readonly JObject properties;

        internal ManagementObject(JObject properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName] => (this.properties[propertyName] as JValue)?.Value;
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count => this.objects.Count;

        public IEnumerator GetEnumerator() => this.objects.GetEnumerator();

        // the instances are read from a file, so there is nothing to release
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Wql = new Regex(
            @"\bfrom\s+(?<class>\w+)(\s+where\s+(?<property>\w+)\s*(?<op>=|like)\s*('(?<text>(\\.|[^'\\])*)'|(?<word>\w+)))?",
            RegexOptions.IgnoreCase);

        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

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

        public void Dispose()
        {
        }
    }
}
