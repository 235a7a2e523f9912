/*
 * Small helpers of the add-in: debug output, running code on a control's UI thread, and turning
 * query strings into dictionaries and back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using XSplit.ControlLibrary.Extensions;

namespace FacebookLive.ApiBase
{
    public static class Utility
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static void WriteToDebugView(string message)
        {
            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message);
        }

        /// <summary>
        /// Runs the action on the control's UI thread and waits for it.
        /// </summary>
        public static void InvokeIfRequired(Control control, Action action)
        {
            frmEx.InvokeIfRequired(control, action);
        }

        /// <summary>
        /// Posts the action to the control's UI thread without waiting; on that thread it runs at once.
        /// </summary>
        public static void BeginInvokeIfRequired(Control control, Action action)
        {
            frmEx.BeginInvokeIfRequired(control, action);
        }

        /// <summary>
        /// Adds or replaces each entry of source in target.
        /// </summary>
        public static void AddRange<TKey, TValue>(Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source)
        {
            foreach (var pair in source)
                target[pair.Key] = pair.Value;
        }

        /// <summary>
        /// The named entries of a query string; a value may be null.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(NameValueCollection collection)
        {
            return collection.AllKeys.Where(k => k != null).ToDictionary(k => k, k => collection[k]);
        }

        /// <summary>
        /// Joins the entries with escaped keys and values, leaving out null values; for example
        /// ToString("&amp;", "=") gives a query string.
        /// </summary>
        public static string ToString(this IDictionary<string, string> dictionary, string pairSeparator, string keyValueSeparator)
        {
            return string.Join(pairSeparator, dictionary.Where(p => p.Value != null).Select(p => Uri.EscapeDataString(p.Key) + keyValueSeparator + Uri.EscapeDataString(p.Value)));
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC of a UTC time.
        /// </summary>
        public static double DateTimeToUnixTimeStamp(DateTime dateTime)
        {
            return (dateTime - UnixEpoch).TotalSeconds;
        }
    }
}
