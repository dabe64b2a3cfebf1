using System;
using Microsoft.Win32;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Reads and writes registry values by key path below a root hive. The Log variants write
    /// failures to the EventLog; the NoLog variants fail silently. A value that cannot be read
    /// comes back as default(T) and the call returns false.
    /// </summary>
    public static class RegistryAccess
    {
        /// <summary>
        /// Only LocalMachine exists. GetRootKey throws ArgumentException for any other value, which
        /// GetValue and SetValue catch and turn into a false return.
        /// </summary>
        public enum RegistryRoot
        {
            LocalMachine
        }

        private static RegistryKey GetRootKey(RegistryRoot root)
        {
            switch (root)
            {
                case RegistryRoot.LocalMachine:
                    return Registry.LocalMachine;
                default:
                    throw new ArgumentException(string.Format("Unsupported registry root {0}", root));
            }
        }

        /// <summary>
        /// Any exception, such as denied access or an invalid path, reports false, the same as a
        /// missing key.
        /// </summary>
        public static bool LocalKeyExists(string keyPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    return key != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool GetLocalMachineValueLog<T>(string keyPath, string valueName, out T value)
        {
            return GetValue<T>(RegistryRoot.LocalMachine, keyPath, valueName, true, out value);
        }

        public static bool GetLocalMachineValueNoLog<T>(string keyPath, string valueName, out T value)
        {
            return GetValue<T>(RegistryRoot.LocalMachine, keyPath, valueName, false, out value);
        }

        public static bool SetLocalMachineValueLog<T>(string keyPath, string valueName, T value)
        {
            return SetValue<T>(RegistryRoot.LocalMachine, keyPath, valueName, true, value);
        }

        public static bool GetValue<T>(RegistryRoot root, string keyPath, string valueName, bool log, out T value)
        {
            // This is set first so that every false return, including the catch path, leaves value
            // at default(T).
            value = default(T);
            try
            {
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyPath))
                {
                    // A missing key and a missing value both give null, and so the same not-found
                    // warning.
                    object rawValue = key != null ? key.GetValue(valueName) : null;
                    if (rawValue != null)
                    {
                        // A value that can't be converted to T throws here, so the catch logs it
                        // as a read failure, not as not found.
                        value = (T)Convert.ChangeType(rawValue, typeof(T));
                        return true;
                    }
                }

                if (log)
                {
                    EventLog.LogWarning(null, string.Format("Registry value {0}\\{1}\\{2} not found", root, keyPath, valueName));
                }
            }
            catch (Exception e)
            {
                if (log)
                {
                    EventLog.LogError(null, string.Format("Failure to read registry value {0}\\{1}\\{2} with {3}", root, keyPath, valueName, e.Message));
                }
            }
            return false;
        }

        private static bool SetValue<T>(RegistryRoot root, string keyPath, string valueName, bool log, T value)
        {
            try
            {
                // CreateSubKey creates any missing keys along the path and opens the key writable.
                // Without write access to the hive it throws, and the call returns false.
                using (RegistryKey key = GetRootKey(root).CreateSubKey(keyPath))
                {
                    key.SetValue(valueName, value);
                    return true;
                }
            }
            catch (Exception e)
            {
                if (log)
                {
                    EventLog.LogError(null, string.Format("Failure to write registry value {0}\\{1}\\{2} with {3}", root, keyPath, valueName, e.Message));
                }
            }
            return false;
        }
    }
}
