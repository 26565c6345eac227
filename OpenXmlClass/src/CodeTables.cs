/*
 * Declares three shared static tables mapping strings to Int32 codes; nothing here fills them, so
 * each starts null.
 */
using System;
using System.Collections.Generic;

internal class CodeTables
{
    #region Fields

    internal static Dictionary<string, Int32> NameCodes;
    internal static Dictionary<string, Int32> ValueCodes;
    internal static Dictionary<string, Int32> KeyCodes;

    #endregion
}
