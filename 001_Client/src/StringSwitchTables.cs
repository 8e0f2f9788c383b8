/*
 * Holds a single static map from strings to integer indexes, visible within the assembly.
 */
using System.Collections.Generic;
internal class StringSwitchTables {
  internal static Dictionary<string, int> StringSwitchIndex;
}
