/*
 * Holds process-wide settings: the Debug switch that sets reader and writer log levels, and this
 * assembly's module details.
 */
using System.Reflection;

using VeldaNix.LibCs;


namespace VeldaNix.PCSC.Bridge
{
    public static class Library
    {
        public static bool Debug = false;

        /// <summary>
        /// Module information
        /// </summary>
        public static readonly AppModuleInfo ModuleInfo = new AppModuleInfo(Assembly.GetExecutingAssembly());
    }
}
