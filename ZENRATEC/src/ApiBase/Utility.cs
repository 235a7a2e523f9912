/*
 * Helpers shared by the API calls.
 */
using System;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace ZENRATEC.ApiBase
{
    public static class Utility
    {
        /// <summary>Writes a failure to the host's log.</summary>
        public static void WriteException(Exception ex)
        {
            Utils.LogException(ex);
        }
    }
}
