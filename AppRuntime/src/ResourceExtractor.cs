/*
 * Reads a resource embedded in the entry assembly and either returns its text (mode 0) or copies
 * it into a folder beside the executable (mode 1). In mode 1 the copy happens only when the
 * resource's content differs from the file already there, and the folder is created on demand. Any
 * failure during the read or copy is passed to Diagnostics.LogException and becomes a fallback return value
 * instead of an exception.
 */
namespace App.Runtime
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    public sealed class ResourceExtractor
    {
        public ResourceExtractor()
        {
        }
        /// <summary>
        /// Mode 1 returns the target path, or that path as a file URI after a failure. Mode 0
        /// returns the text, or an empty string after a failure. A null or empty name returns null,
        /// and any other mode returns null unless an exception occurs.
        /// </summary>
        public static string ExtractResource(string name, short mode)
        {
            string result = null;
            if (!string.IsNullOrEmpty(name))
            {
                if (1 == mode)
                {
                    string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.GetString(3186));
                    if (!Directory.Exists(folder))
                    {
                        try
                        {
                            Directory.CreateDirectory(folder);
                        }
                        catch (Exception e)
                        {
                            Diagnostics.LogException(e);
                            // If the folder cannot be created, the file goes straight into the
                            // startup folder instead.
                            folder = System.Windows.Forms.Application.StartupPath;
                        }
                    }
                    result = Path.Combine(folder, name);
                }
                try
                {
                    string resourceName = string.Format(StringTable.GetString(3193), System.Reflection.Assembly.GetEntryAssembly().GetName().Name, name);
                    // The resource name is built from the entry assembly's simple name and the
                    // given name. When no such resource exists, GetManifestResourceStream returns
                    // null, the next use of the stream throws, and control lands in the catch
                    // below.
                    using (Stream stream = System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(resourceName))
                    {
                        if (1 == mode)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                byte[] buffer = new byte[stream.Length];
                                stream.Read(buffer, 0, (int)stream.Length);
                                using (MemoryStream memory = new MemoryStream(buffer))
                                {
                                    string existingHash = File.Exists(result) ? Diagnostics.FileDigest(result) : "";
                                    string resourceHash = memory != null ? Diagnostics.StreamDigest(memory) : "";
                                    Diagnostics.Log(string.Format(StringTable.GetString(3228), existingHash, resourceHash, name));
                                    // An empty value on either side forces a write. For example,
                                    // when the target file does not exist yet, existingHash is
                                    // empty and the resource is written out.
                                    if (string.IsNullOrEmpty(existingHash) || string.IsNullOrEmpty(resourceHash) || (!existingHash.Equals(resourceHash)))
                                    {
                                        File.WriteAllBytes(result, memory.ToArray());
                                    }
                                }
                            }
                        }
                        if (0 == mode)
                        {
                            result = new StreamReader(stream).ReadToEnd();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Diagnostics.LogException(e);
                    if (1 == mode)
                    {
                        Uri absoluteUri = new Uri(result);
                        result = absoluteUri.AbsoluteUri;
                    }
                    else
                    {
                        result = string.Empty;
                    }
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Calls WindowNative.User32.ReleaseCapture, then WindowNative.User32.SendMessage with the
        /// handle and fixed arguments, and ignores both return values.
        /// </summary>
        public static void BeginWindowDrag(IntPtr handle)
        {
            WindowNative.User32.ReleaseCapture();
            WindowNative.User32.SendMessage(handle, 161, (IntPtr)2, IntPtr.Zero);
        }
    }
}
