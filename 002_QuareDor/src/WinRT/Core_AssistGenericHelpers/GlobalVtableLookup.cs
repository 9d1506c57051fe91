/*
 * Registers two lookups with C#/WinRT that give System.Drawing.Bitmap a WinRT identity when it is
 * passed to native code: the IDisposable vtable, presented under the runtime class name
 * Windows.Foundation.IClosable.
 */
using WinRT;
using WinRT.Interop;
using System.Runtime.InteropServices.Marshalling;
namespace WinRT.Core_AssistGenericHelpers
{
    internal static class GlobalVtableLookup
    {
        /// <summary>
        /// Both lookups are registered together at module load, before any object can be
        /// marshalled.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeGlobalVtableLookup()
        {
            ComWrappersSupport.RegisterTypeComInterfaceEntriesLookup(LookupVtableEntries);
            ComWrappersSupport.RegisterTypeRuntimeClassNameLookup(LookupRuntimeClassName);
        }
        private static global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[]? LookupVtableEntries(global::System.Type type)
        {
            // The match is on the type's full name as a string, so System.Drawing does not have to
            // be referenced here.
            if (type.ToString() == "System.Drawing.Bitmap")
            {
                return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1]
                {
                    new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.System.IDisposableMethods.IID,
                    Vtable = global::ABI.System.IDisposableMethods.AbiToProjectionVftablePtr
                },
                };
            }
            // Returns null for every other type.
            return null;
        }
        private static string? LookupRuntimeClassName(global::System.Type type)
        {
            if (type.ToString() == "System.Drawing.Bitmap")
            {
                return "Windows.Foundation.IClosable";
            }
            return null;
        }
    }
}
