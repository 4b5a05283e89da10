/*
 * Two static string-to-int dictionaries shared within the assembly.
 */
using System;
using System.Collections.Generic;

class LookupTables
    {
        internal static Dictionary<String, int> PrimaryLookup;
        internal static Dictionary<String, int> SecondaryLookup;
    }
