/*
 * The string table's data stays encoded (project rule, see README): this class exists so the
 * program builds, and it decodes nothing. Every read of StringTable therefore throws.
 */
using System;
using System.IO;

namespace App.Runtime
{
    internal static class Decompressor
    {
        internal static byte[] Decompress(long key, Stream input)
        {
            throw new NotSupportedException("The string table stays encoded: this project has no decoder for it, so nothing that reads StringTable can run.");
        }
    }
}
