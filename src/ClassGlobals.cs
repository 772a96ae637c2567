/*
 * Holds shared settings: the path of Settings.json next to the executable, and JSON options that
 * indent output, leave non-ASCII text unescaped and match property names regardless of case.
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Network
{
    internal class ClassGlobals
    {
        public static string FichierJSON = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.json");

        public static readonly JsonSerializerOptions Options = new()
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            PropertyNameCaseInsensitive = true
        };
    }
}
