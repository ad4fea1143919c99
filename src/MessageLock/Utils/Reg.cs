/*
 * Opens the add-in's fixed per-user registry key under HKEY_CURRENT_USER with the requested
 * permission check, creating it writable when absent; the caller owns the returned key and should
 * dispose it.
 */
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;


namespace MessageLock.Utils {
    public class Reg {
		public static RegistryKey GetRegistryKey(RegistryKeyPermissionCheck permission) {
            RegistryKey regkey = null;

            string keyroot = @"Software\Zaltenor, LLC\MessageLock";

            regkey = Registry.CurrentUser.OpenSubKey(keyroot, permission);

            if (null == regkey) {
                regkey = Registry.CurrentUser.CreateSubKey(keyroot);
            }

            return regkey;
        }
    }
}
