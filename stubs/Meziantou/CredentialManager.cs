// Stand-in for Meziantou.Framework.Win32's credential manager (the served package has no net48
// build). The Windows Credential Manager is a sign-in host, so this keeps the credentials in
// process memory, and its prompt answers "no credentials" (null), as a cancelled prompt does.
using System;
using System.Collections.Concurrent;

namespace Meziantou.Framework.Win32
{
    /// <summary>
    /// Credentials live in a process-wide dictionary keyed by application name, and a write
    /// replaces that name's entry.
    /// </summary>
    public enum CredentialType
    {
        Generic,
    }

    public enum CredentialPersistence
    {
        LocalMachine,
    }

    public enum CredentialSaveOption
    {
        Unselected,
        Selected,
    }

    public class Credential
    {
        /// <summary>
        /// This stub drops the type, application name and comment, unlike the library's Credential,
        /// which keeps them.
        /// </summary>
        public Credential(CredentialType credentialType, string applicationName, string userName, string password, string comment)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
    }

    public class CredentialResult
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public CredentialSaveOption CredentialSaved { get; set; }
    }

    public static class CredentialManager
    {
        private static readonly ConcurrentDictionary<string, Credential> Store = new ConcurrentDictionary<string, Credential>();

        public static Credential ReadCredential(string applicationName)
        {
            return Store.TryGetValue(applicationName, out var credential) ? credential : null;
        }

        public static void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        {
            Store[applicationName] = new Credential(CredentialType.Generic, applicationName, userName, secret, "");
        }

        public static void DeleteCredential(string applicationName)
        {
            if (!Store.TryRemove(applicationName, out _))
            {
                throw new InvalidOperationException("No credential for " + applicationName);
            }
        }

        public static CredentialResult PromptForCredentials(IntPtr owner, string messageText, string captionText, string userName, CredentialSaveOption saveCredential)
        {
            return null;
        }
    }
}
