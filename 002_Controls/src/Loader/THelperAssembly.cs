using System;
using System.IO;
using System.Reflection;

namespace Loader
{
    /// <summary>
    /// Facts about the program's assemblies.
    /// </summary>
    public static class THelperAssembly
    {
        /// <summary>
        /// When the assembly was built: the time its file was last written, in UTC.
        /// </summary>
        public static DateTime GetAssemblyBuildDate(Assembly assembly)
        {
            return File.GetLastWriteTimeUtc(assembly.Location);
        }
    }
}
