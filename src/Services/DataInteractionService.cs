/*
 * Keeps key/value settings as one JSON object, loaded once from shell.ini in a fixed folder under
 * common application data and held in memory for all later reads. The static constructor makes
 * sure the folder and file exist, then parses the file, treating empty or whitespace text as an
 * empty object. GetValue reads from memory only. SaveValue and RemoveValue change the object and
 * then rewrite the whole file, and SaveValue also raises OnChange. These members catch exceptions
 * and report failure with an empty string, an empty array or false.
 */
namespace ValnoLia.Shell.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// DataInteractionService
    /// </summary>
    public static class DataInteractionService
    {
        private static readonly string IniFolderPath;

        private static string IniFilePath;

        private static readonly JObject JsonJObject;

        /// <summary>
        /// OnChangeHandler
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public delegate void OnChangeHandler(string key, string value);

        /// <summary>
        /// OnChange
        /// </summary>
        public static event OnChangeHandler OnChange;

        /// <summary>
        /// Initializes static members of the <see cref="DataInteractionService" /> class.
        /// DataInteractionService
        /// </summary>
        static DataInteractionService()
        {
            IniFolderPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData) +
                "\\POS Software\\Shell";

            IniFilePath = Path.Combine(IniFolderPath, "shell.ini");

            // check if shell folder is exists - create if not
            if (!Directory.Exists(IniFolderPath))
            {
                Directory.CreateDirectory(IniFolderPath);
            }

            // check persist data config file is exists - create if not
            if (!File.Exists(IniFilePath))
            {
                File.Create(IniFilePath).Close();
            }

            var data = File.ReadAllText(IniFilePath);

            // Text that isn't a JSON object makes Parse throw here, and the class then fails with
            // TypeInitializationException on every use.
            JsonJObject = JObject.Parse(!string.IsNullOrWhiteSpace(data) ? data : "{}");
        }

        /// <summary>
        /// GetValue
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>string</returns>
        public static string GetValue(string key)
        {
            try
            {
                JToken token;
                // A missing key and a stored empty string both give an empty result, so callers
                // treat blank as unset. A string value comes back without JSON quotes.
                return JsonJObject.TryGetValue(key, out token) ? token.ToString() : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// GetAllValues
        /// </summary>
        /// <returns>array of strings</returns>
        public static string[] GetAllValues()
        {
            try
            {
                var list = new List<string>();
                // Returns a single element: the whole object serialized as indented JSON, not one
                // entry per key.
                list.Add(JsonJObject.ToString());
                return list.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// RemoveValue
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>boolean</returns>
        public static bool RemoveValue(string key)
        {
            try
            {
                // Removing a missing key is not an error: the file is still rewritten and true is
                // returned. No OnChange event is raised.
                JsonJObject.Remove(key);

                File.WriteAllText(IniFilePath, JsonJObject.ToString());
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// SaveValue
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        /// <returns>boolean</returns>
        public static bool SaveValue(string key, string value)
        {
            try
            {
                // Existing keys are overwritten and new ones appended; values are always stored as
                // JSON strings.
                if (JsonJObject.ContainsKey(key))
                {
                    JsonJObject[key] = value;
                }
                else
                {
                    JsonJObject.Add(key, value);
                }

                // The in-memory object is changed before this write, so if the write throws, later
                // GetValue calls still see the new value while false is returned and no event
                // fires.
                File.WriteAllText(IniFilePath, JsonJObject.ToString());

                // Handlers run synchronously on the caller's thread after the file is written; an
                // exception from a handler is caught below and makes the method return false.
                OnChange?.Invoke(key, value);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
