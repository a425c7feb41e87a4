/*
 * Extension methods for RegistryKey. OpenSubKey opens a subkey in a chosen 32- or 64-bit registry
 * view by calling RegOpenKeyEx directly. It gets the parent's raw handle through NativeHandle and
 * passes the access rights plus a WOW64 view flag. WrapNativeRegistryHandle then turns the
 * returned handle back into a RegistryKey by reflection. GetBoolValue reads an integer value as a
 * nullable bool.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Obrotro.Console.Common
{
    public static class RegistryUtilities
    {
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", Justification = "Matches .NET API")]
        public static RegistryKey OpenSubKey(this RegistryKey key, RegistryView view, string name)
        {
            // Read-only overload.
            return OpenSubKey(key, view, name, false);
        }

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", Justification = "Matches .NET API")]
        public static RegistryKey OpenSubKey(this RegistryKey key, RegistryView view, string name, bool writable)
        {
            // Rights start as read access. The view adds a WOW64 flag, and writable adds write
            // access.
            NativeMethods.RegistryFlags rights = NativeMethods.RegistryFlags.KEY_READ;
            switch (view)
            {
                // The default view skips the native path and uses the framework's own OpenSubKey.
                case RegistryView.Default:
                    // Careful to pass the right 'name' type in
                    return key.OpenSubKey(name, writable);
                case RegistryView.Registry64:
                    rights |= NativeMethods.RegistryFlags.KEY_WOW64_64_KEY;
                    break;
                case RegistryView.Registry32:
                    rights |= NativeMethods.RegistryFlags.KEY_WOW64_32_KEY;
                    break;
                default:
                    throw new NotImplementedException("Unknown RegistryView");
            }

            if (writable)
                rights |= NativeMethods.RegistryFlags.KEY_WRITE;

            IntPtr nativeSubKey;
            IntPtr nativeKey = NativeHandle(key);
            NativeMethods.ReturnCode result = NativeMethods.RegOpenKeyEx(nativeKey, name,
                0, rights, out nativeSubKey);

            // Success wraps the new handle, and a missing key yields null. Any other code throws.
            // Codes outside ReturnCode appear as plain numbers in the message.
            switch (result)
            {
                case NativeMethods.ReturnCode.ERROR_SUCCESS:
                    return WrapNativeRegistryHandle(nativeSubKey, writable, view);
                case NativeMethods.ReturnCode.ERROR_FILE_NOT_FOUND:
                    // The registry key doesn't exist
                    return null;
                default:
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        "Unknown return code {0} from RegOpenKeyEx", result));
            }

        }

        /// <summary>
        /// Returns null when the value is absent or not an int. Any nonzero int is true: 2 gives
        /// true, 0 gives false, and the string "1" gives null.
        /// </summary>
        public static bool? GetBoolValue(this RegistryKey key, string name)
        {
            object val = key.GetValue(name);
            if (null == val)
                return null;
            int? iVal = val as int?;
            if (iVal.HasValue)
                return (0 != iVal.Value);

            return null;
        }

        private static IntPtr NativeHandle(this RegistryKey key)
        {
            // Reads RegistryKey's non-public "hkey" field by name. If the runtime has no such
            // field, this throws.
            FieldInfo field = typeof(RegistryKey).GetField(
                "hkey", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new InvalidOperationException("getter is null");
            }
            SafeHandle handle = (SafeHandle)field.GetValue(key);
            // The raw handle is only valid while the parent key stays open.
            return handle.DangerousGetHandle();
        }

        private static RegistryKey WrapNativeRegistryHandle(IntPtr nativeSubKey,
            bool writable, RegistryView view)
        {
            // Get a SafeRegistryHandle object
            Type t = typeof(SafeHandle).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            // Builds a SafeRegistryHandle through its constructor with ownsHandle true. Disposing
            // the returned RegistryKey therefore closes the native subkey.
            SafeHandle subKeyHandle = (SafeHandle)Activator.CreateInstance(t,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { nativeSubKey, true }, null);

            object[] parms;
            // On runtime 4 and later, the RegistryKey constructor also takes a view. The view is
            // converted by name with Enum.Parse into the runtime's RegistryView type. Earlier
            // runtimes get only the handle and the writable flag.
            if (Environment.Version.Major >= 4)
            {
                // Determine registry view type
                Type returnViewType = typeof(SafeHandle).Assembly.GetType("Microsoft.Win32.RegistryView");
                parms = new object[] {subKeyHandle, writable, Enum.Parse(returnViewType, view.ToString())};
            }
            else
            {
                parms = new object[] { subKeyHandle, writable};
            }

            // Calls a non-public RegistryKey constructor chosen by the argument list built above.
            return (RegistryKey)Activator.CreateInstance(typeof(RegistryKey),
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null,
                parms, null);
        }

        /// <summary>
        /// This is a shim class for RegOpenKeyEx because the .NET base library doesn't always
        /// report the error codes from the native API correctly.
        /// </summary>
        static class NativeMethods
        {
            [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
            internal static extern ReturnCode RegOpenKeyEx(IntPtr key,
                string subKeyName, uint options, RegistryFlags samDesired,
                out IntPtr subKey);

            /// <summary>
            /// Flags so access rights and view bits can be combined with |.
            /// </summary>
            [Flags]
            public enum RegistryFlags
            {
                KEY_READ = 131097,
                KEY_WRITE = 131078,
                KEY_WOW64_32_KEY = 512,
                KEY_WOW64_64_KEY = 256,
            }

            public enum ReturnCode
            {
                /// <summary>
                /// Only these two results are named. OpenSubKey handles each of them separately.
                /// </summary>
                ERROR_SUCCESS = 0,
                ERROR_FILE_NOT_FOUND = 2,
            }
        }
    }
}
