/*
 * Reports the outcome of a cache operation for one identifier, optionally with a file path; the
 * values are fixed at construction.
 */
using System;

namespace App.Runtime
{
    public sealed class FileOperationEventArgs : EventArgs
    {
        private string identifier;
        private string path;
        private bool success;

        /// <summary>
        /// The path-only form assumes success.
        /// </summary>
        public FileOperationEventArgs(string identifier, string path) : this(identifier, path, true) { }
        /// <summary>
        /// The success-only form is for results without a file and leaves Path null.
        /// </summary>
        public FileOperationEventArgs(string identifier, bool success) : this(identifier, null, success) { }

        public FileOperationEventArgs(string identifier, string path, bool success)
        {
            Identifier = identifier;
            Path = path;
            Success = success;
        }

        public string Identifier { get { return this.identifier; } private set { this.identifier = value; } }
        public string Path { get { return this.path; } private set { this.path = value; } }
        public bool Success { get { return this.success; } private set { this.success = value; } }
    }
}
