/*
 * Shared reflection-emit state: the module that ResultSet emits interface implementations into,
 * and the lock that serializes those builds.
 */
using System.Reflection;
using System.Reflection.Emit;

namespace SimplifiedDA
{
#pragma warning disable 1591

    internal static class DatabaseContext_Statics
    {
        public static AssemblyName AssemblyName;
        public static AssemblyBuilder AssemblyBuilder;
        public static ModuleBuilder ModuleBuilder;
        public static object Lock = new object();
    }

#pragma warning restore 1591

}
