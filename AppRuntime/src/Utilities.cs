/*
 * Thin helpers: logging goes through Diagnostics, so both write the same timestamped trace lines,
 * ToJson uses JavaScriptSerializer, and StreamToString returns a stream's whole content as Base64.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace App.Runtime
{
    internal static class Utilities
    {
        internal static void Log(string message)
        {
            Diagnostics.Log(message);
        }

        internal static void LogException(Exception e)
        {
            Diagnostics.LogException(e);
        }

        internal static string ToJson<T>(T value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        /// <summary>The whole stream, from its start, as Base64.</summary>
        internal static string StreamToString(Stream stream)
        {
            // Seeking first reads the stream from its start whatever its position; a stream that
            // cannot seek throws.
            stream.Seek(0, SeekOrigin.Begin);
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return Convert.ToBase64String(copy.ToArray());
            }
        }
    }
}
