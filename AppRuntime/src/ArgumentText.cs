using System.Text;

namespace App.Runtime
{
    internal static class ArgumentText
    {
        /// <summary>
        /// One command-line argument as a Windows program reads it back: in quotes, a quote
        /// escaped, the backslashes before a quote (or the closing one) doubled.
        /// </summary>
        internal static string Quote(string value)
        {
            var text = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                text.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                text.Append(c);
                backslashes = 0;
            }
            return text.Append('\\', backslashes * 2).Append('"').ToString();
        }
    }
}
