/*
 * Converts a SecureString to an ordinary string by copying it into unmanaged memory, reading it as
 * UTF-16 and then zeroing and freeing that copy; each read of EquivalentPlainString repeats the
 * conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DriverDistributor.Common.Rules.SecureStringValidationRules
{
    public class PasswordSecureString
    {
        private SecureString _secString;

        public SecureString SecString
        {
            get { return _secString; }
            set { _secString = value; }
        }

        public string EquivalentPlainString
        {
            get
            {
                return SecuretoString(SecString);
            }
        }

        public PasswordSecureString(SecureString secString)
        {
            SecString = secString;
        }

        public string SecuretoString(SecureString secureString)
        {
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs in finally so the unmanaged copy is wiped and released even if reading it
                // throws; the returned managed string is not cleared by this class.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
