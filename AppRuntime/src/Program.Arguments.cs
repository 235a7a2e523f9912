using System;
using System.Linq;

namespace App.Runtime
{
    internal static partial class Program
    {
        /// <summary>
        /// A bare argument naming a feature flag sets it; a key:value argument whose key is a
        /// setting's name sets that setting (the first one given wins).
        /// </summary>
        private static void ParseArguments(String[] args)
        {
            foreach (var key in FeatureFlags.Keys)
            {
                if (args.Contains(FunctionCache.Instance.GetKeyName(key)))
                {
                    FeatureFlags[key] = true;
                }
            }

            var pairs = args.Where(FunctionCache.Instance.HasColon)
                            .Select(FunctionCache.Instance.SplitOnColon)
                            .Where(FunctionCache.Instance.IsPair)
                            .Where(FunctionCache.Instance.ContainsKnownKey)
                            .Distinct(new FirstElementComparer());
            foreach (var pair in pairs)
            {
                Settings[ConfigKey.Create(pair[0])] = pair[1];
            }
        }
    }
}
