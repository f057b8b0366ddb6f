/*
 * Reads an administrator account, domain and password from a versioned key under
 * HKEY_LOCAL_MACHINE into static fields, then makes the calling thread run as that account through
 * Win32 logon calls. ImpersonateAdmin builds a fresh instance, which reloads the credentials, and
 * switches identity on it. The caller must keep the returned instance and call Undo on it to get
 * its prior identity back.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Globalization;

namespace com.alrerel.mcm.BRANELOR
{
    /// <summary>
    /// Used to impersonate a user.</summary>
    public sealed class  ImpersonationUtility
    {
        /// <summary>
        /// Statics are shared by every instance, and each constructor overwrites them only for
        /// registry values that exist.
        /// </summary>
        private static string ADMINDOMAINACCOUNT;

        private static string ADMINDOMAIN;
        private static string ADMINACCOUNT;
        private static string ADMINPASSWORD;

        /// <summary>
        /// Set only when the identity was actually switched, so Undo on an instance that never
        /// switched does nothing.
        /// </summary>
        private WindowsImpersonationContext _wiContext;

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the key name is built.
        /// </summary>
        public string BRANELOR_VERSION = "30";

        /// <summary>
        /// All the DLL imports
        /// </summary>
        internal sealed class NativeMethods
        {
            public const int LOGON32_PROVIDER_DEFAULT = 0;
            public const int LOGON32_LOGON_INTERACTIVE = 2;
            public const int LOGON32_LOGON_NETWORK = 3;

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern bool CloseHandle(IntPtr handle);
            [DllImport("advapi32.dll")]
            public static extern int LogonUserA(String lpszUserName, String lpszDomain,
            String lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern Boolean RevertToSelf();

            /// <summary>
            /// The private constructor keeps this holder of imports from being instantiated.
            /// </summary>
            private NativeMethods()
            {
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ImpersonationUtility()
        {
            // The version is part of the key name, so "30" reads the key ending in "MCM30".
            // Changing BRANELOR_VERSION moves where the credentials are read from.
            string regKey =  "Software\\Metaphor Solutions\\MCM" + BRANELOR_VERSION;
            Microsoft.Win32.RegistryKey myRegKey;
            // The key must exist under HKEY_LOCAL_MACHINE, because the value reads below go
            // straight through the opened key.
            myRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey);
            object adminUserObj = myRegKey.GetValue("AdminUser");
            if (adminUserObj != null) ADMINACCOUNT = adminUserObj.ToString();
            adminUserObj = myRegKey.GetValue("AdminDomain");
            if (adminUserObj != null) ADMINDOMAIN = adminUserObj.ToString();
            adminUserObj = myRegKey.GetValue("AdminPassword");
            if (adminUserObj != null) ADMINPASSWORD = adminUserObj.ToString();

            // With domain "CORP" and account "svc" this gives "CORP\svc"; with an empty domain it
            // is just "svc".
            if (ADMINDOMAIN != null && ADMINDOMAIN.Length > 0)
                ADMINDOMAINACCOUNT = ADMINDOMAIN + "\\" + ADMINACCOUNT;
            else
                ADMINDOMAINACCOUNT = ADMINACCOUNT;
        }


        /// <summary>
        /// Impersonate the admin.</summary>
        /// <returns>
        /// Returns the created impersonation instance.</returns>
        public ImpersonationUtility ImpersonateAdmin()
        {
            // Without an account name no logon is tried and the caller gets null instead of an
            // instance.
            if (ADMINACCOUNT == null || ADMINACCOUNT.Length == 0
            || ADMINACCOUNT == null || ADMINACCOUNT.Length == 0)
                return null;

            // Impersonation happens on the new instance, so Undo must be called on the returned
            // object, not on this one.
            ImpersonationUtility imp = new ImpersonationUtility();
            imp._ImpersonateAdmin();
            return imp;
        }

        /// <summary>
        /// Stops impersonation as admin.</summary>
        public void Undo()
        {
            // Clearing the context after undoing makes a second Undo call harmless.
            if (this._wiContext != null)
            {
                this._wiContext.Undo();
                this._wiContext = null;
            }
        }



        /// <summary>
        /// This does the actual impersonation..</summary>
        private void _ImpersonateAdmin()
        {
            IntPtr tokenHandle = new IntPtr(0);
            IntPtr dupeTokenHandle = new IntPtr(0);
            try
            {
                // The comparison ignores case, so "corp\SVC" matches "CORP\svc" and nothing is
                // switched.
                if (string.Compare(ADMINDOMAINACCOUNT, WindowsIdentity.GetCurrent().Name, true, CultureInfo.InvariantCulture) != 0)
                {

                    // Revert to the current process account and impersonate NULL.
                    this._wiContext = WindowsIdentity.Impersonate(new IntPtr(0));

                    // A nonzero return means the interactive logon succeeded and tokenHandle holds
                    // the new token.
                    if (NativeMethods.LogonUserA(ADMINACCOUNT, ADMINDOMAIN, ADMINPASSWORD,
                    NativeMethods.LOGON32_LOGON_INTERACTIVE,
                    NativeMethods.LOGON32_PROVIDER_DEFAULT, ref tokenHandle) != 0)
                    {
                        // Level 2 is SecurityImpersonation, the level a WindowsIdentity needs to
                        // impersonate with this token.
                        if (NativeMethods.DuplicateToken(tokenHandle, 2,
                        ref dupeTokenHandle) != 0)
                        {
                            WindowsIdentity id = new WindowsIdentity(dupeTokenHandle);
                            // The returned context is dropped, because undoing the one saved above
                            // restores the identity from before this call.
                            id.Impersonate();
                        }
                        else
                            throw new Exception("Impersonation: Error duplicating token after logon for user " + ADMINACCOUNT);
                    }
                    else
                        throw new Exception("Impersonation: Error logging on user " + ADMINACCOUNT);
                }
            }
            catch
            {
                // The caller gets no instance to undo, so the saved context is restored here
                Undo();
                // A bare throw rethrows the original exception unchanged.
                throw;
            }
            finally
            {
                // Both handles are closed on every path, and zero checks skip any handle that was
                // never filled.
                if (!tokenHandle.Equals(IntPtr.Zero))
                    NativeMethods.CloseHandle(tokenHandle);

                if (!dupeTokenHandle.Equals(IntPtr.Zero))
                    NativeMethods.CloseHandle(dupeTokenHandle);
            }
        }
    }
}
