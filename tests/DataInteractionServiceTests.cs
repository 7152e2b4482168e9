/*
 * Checks DataInteractionService against the machine-wide shell.ini it writes, reading the file
 * back as JSON from the common application data folder. Saving a key twice, reading it and
 * removing it are each checked through the service and in the file. The static OnChange event must
 * report the last save.
 */
namespace ValnoLia.Shell.Tests
{
    using System;
    using System.IO;
    using Newtonsoft.Json.Linq;
    using ValnoLia.Shell.Services;
    using Xunit;

    public class DataInteractionServiceTests
    {
        /// <summary>
        /// shell.ini is parsed with JObject, so the file must hold a JSON object despite its
        /// extension.
        /// </summary>
        private static JObject ReadIni() => JObject.Parse(File.ReadAllText(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "POS Software", "Shell", "shell.ini")));

        [Fact]
        public void SaveGetAndRemoveReachShellIniAndSaveRaisesOnChange()
        {
            string changed = null;
            // The handler keeps only the latest change, so after two saves it must read
            // TestKey=second.
            DataInteractionService.OnChangeHandler handler = (key, value) => changed = key + "=" + value;
            DataInteractionService.OnChange += handler;
            try
            {
                Assert.True(DataInteractionService.SaveValue("TestKey", "first"));
                Assert.True(DataInteractionService.SaveValue("TestKey", "second"));
                Assert.Equal("TestKey=second", changed);
                Assert.Equal("second", DataInteractionService.GetValue("TestKey"));
                Assert.Equal("second", (string)ReadIni()["TestKey"]);

                Assert.True(DataInteractionService.RemoveValue("TestKey"));
                // A removed key reads back as an empty string, not null.
                Assert.Equal(string.Empty, DataInteractionService.GetValue("TestKey"));
                Assert.Null(ReadIni()["TestKey"]);
            }
            finally
            {
                // OnChange is static, so the handler is unsubscribed here; otherwise it would
                // outlive this test.
                DataInteractionService.OnChange -= handler;
            }
        }
    }
}
