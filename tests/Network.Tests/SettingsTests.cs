/*
 * Reads the JSON settings file at ClassGlobals.FichierJSON into a string dictionary, using the
 * shared ClassGlobals.Options, and checks that its WindowState entry holds an integer.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Network.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LesParametresLivresDonnentUnWindowStateNumerique()
        {
            string text = File.ReadAllText(ClassGlobals.FichierJSON);
            var data = JsonSerializer.Deserialize<Dictionary<string, string>>(text, ClassGlobals.Options);

            Assert.NotNull(data);
            Assert.True(data.TryGetValue("WindowState", out string? val));
            // A missing, null or non-numeric value such as "Maximized" fails here.
            Assert.True(int.TryParse(val, out _));
        }
    }
}
