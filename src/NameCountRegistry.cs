/*
 * Shares two static string-to-integer maps across the assembly.
 */
using System.Collections.Generic;

class NameCountRegistry
{
    /// <summary>
    /// Both fields start null, since neither has an initializer.
    /// </summary>
    internal static Dictionary<string, int> NameCounts;
    internal static Dictionary<string, int> NameTotals;
}
