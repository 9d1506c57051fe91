/*
 * Describes which WinRT interfaces certain managed objects expose when handed to native code, and
 * loads the Windows App SDK runtime when the assembly loads. Each details class returns a fixed
 * array of ComInterfaceEntry pairs. Each pair is an interface IID plus the projection vtable that
 * answers calls on that interface. C#/WinRT reads these arrays when it builds a COM wrapper for
 * the matching managed object. The module initializer runs before any other code in the assembly,
 * so the runtime is resolved before any WinUI type is touched.
 */
using System;
using System.Runtime.CompilerServices;
using WinRT;
using WinRT.Interop;
using System.Runtime.InteropServices.Marshalling;
using ABI.Microsoft.UI.Xaml;
using ABI.Microsoft.UI.Xaml.Markup;

namespace WinRT.Core_AssistVtableClasses
{
    /// <summary>
    /// Exposes only IComponentConnector, the XAML interface through which loaded markup connects
    /// named elements and event handlers back to the object.
    /// </summary>
    internal sealed class QuareDor_Client_Views_ChatWindowWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            // The array size must equal the number of entries listed. Any interface left out here
            // cannot be queried from the native side.
            return new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1] {
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IComponentConnectorMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }

    /// <summary>
    /// Exposes only IXamlType, so native XAML code can ask this object about one type's members,
    /// base type and construction.
    /// </summary>
    internal sealed class QuareDor_Client_QuareDor_Client_XamlTypeInfo_XamlUserTypeWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1] {
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IXamlTypeMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IXamlTypeMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }

    /// <summary>
    /// Exposes only IXamlMetadataProvider, the entry point XAML uses to resolve a type name to its
    /// type information.
    /// </summary>
    internal sealed class QuareDor_Client_QuareDor_Client_XamlTypeInfo_XamlMetaDataProviderWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1] {
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMetadataProviderMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMetadataProviderMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }

    /// <summary>
    /// This is the only details class with two entries. The object must answer the framework's
    /// application override calls and also act as the metadata provider for XAML type lookups.
    /// </summary>
    internal sealed class QuareDor_Client_AppWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[2] {
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.IApplicationOverridesMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.IApplicationOverridesMethods.AbiToProjectionVftablePtr
                },
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMetadataProviderMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMetadataProviderMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }

    /// <summary>
    /// Exposes only IXamlMember, which native XAML uses to read and write one property of a type.
    /// </summary>
    internal sealed class QuareDor_Client_QuareDor_Client_XamlTypeInfo_XamlMemberWinRTTypeDetails : IWinRTExposedTypeDetails
    {
        public System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1] {
                new System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMemberMethods.IID,
                    Vtable = global::ABI.Microsoft.UI.Xaml.Markup.IXamlMemberMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }
}
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>
    /// Auto-initialize Windows App SDK during startup.
    /// </summary>
    class AutoInitialize
    {
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void AccessWindowsAppSDK()
        {
            // Use the base directory of the app to set the WindowsAppRuntime dependency resolution.
            System.Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", System.AppContext.BaseDirectory);
            // Must come after the SetEnvironmentVariable call so the base directory is already set
            // when this runs.
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
