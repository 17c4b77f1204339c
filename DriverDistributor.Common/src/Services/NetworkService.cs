using Meziantou.Framework.Win32;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DriverDistributor.Common.Services
{
    public static class NetworkService
    {
        /// <summary>
        /// Key under which the proxy login is read, saved and deleted in the Windows Credential
        /// Manager.
        /// </summary>
        private const string CredentialsTarget = "DriverDistributor";

        /// <summary>
        /// Shared by every request; it never has a proxy with credentials, so it is the fallback
        /// whenever no working proxy login exists.
        /// </summary>
        private static HttpClientHandler _defaultHandler = GetDefaultHttpClientHandler();
        /// <summary>
        /// False only while the cached handler carries user-entered proxy credentials, which
        /// TryResetProxy then keeps.
        /// </summary>
        private static bool _handlerIsDefault = true;
        private static HttpClientHandler _httpClientHandler;

        /// <summary>
        ///     Clears the http client handler so that the next request creates a new one, meaning the proxy will be
        ///     re-discovered.
        /// </summary>
        /// <returns>
        ///     Whether the handler was cleared. True if code should try the request again.
        /// </returns>
        public static bool TryResetProxy()
        {
            // A handler built from entered credentials is kept; only a default handler is dropped
            // so the next call probes the connection again.
            if (!_handlerIsDefault)
                return false;

            _httpClientHandler = null;
            return true;
        }

        /// <summary>
        /// Returns a custom HttpClientHandler that overrides certain settings.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<HttpClientHandler> GetHttpClientHandler(string url)
        {
            // The first handler that works is cached for the whole process, so the probe and any
            // prompt run once until a reset.
            if (_httpClientHandler != null)
                return _httpClientHandler;

            // A direct attempt comes first, so the user is prompted only when the server cannot be
            // reached any other way.
            var canConnectDirectly = await TryConnectAsync(url, _defaultHandler).ConfigureAwait(false);
            if (canConnectDirectly)
            {
                _httpClientHandler = _defaultHandler;
                return _httpClientHandler;
            }
               

            var originalUri = new Uri(url);
            // GetProxy returns the address unchanged when the system proxy bypasses it, so there
            // is nothing to authenticate against.
            var proxyUri = WebRequest.GetSystemWebProxy().GetProxy(originalUri);
            if (proxyUri == originalUri)
            {
                _httpClientHandler = _defaultHandler;
                return _httpClientHandler;
            }

            // Stored credentials are returned before any prompt, so a user who saved a login is
            // not asked again.
            var credential = await AskUserForProxyCredentials();
            if (credential == null)
            {
                // The user clicked cancel or there was an error setting credentials
                // We should ask them next time
                _handlerIsDefault = true;
                _httpClientHandler = _defaultHandler;
                return _httpClientHandler;
            }


            _handlerIsDefault = false;
            // Process-wide setting that affects every ServicePoint, not only this handler.
            ServicePointManager.DefaultConnectionLimit = 1000;
            // A fresh handler is built because the shared default one must stay without a proxy.
            _httpClientHandler = GetDefaultHttpClientHandler();
            _httpClientHandler.Proxy = new WebProxy(proxyUri)
            {
                Credentials = new NetworkCredential
                {
                    UserName = credential.UserName,
                    Password = credential.Password
                }
            };

            var canConnectUsingProxy = await TryConnectAsync(url, _httpClientHandler).ConfigureAwait(false);
            if (canConnectUsingProxy)
                return _httpClientHandler;

            // Clearing the cache and the stored login before recursing makes the next pass prompt
            // again; this repeats until the login works or the user cancels.
            _httpClientHandler = null;

            // Remove old credentials because they were not valid
            try
            {
                CredentialManager.DeleteCredential(CredentialsTarget);
            }
            catch
            {
                Log.Debug("No saved proxy credentials.");
            }

            MessagingUtility.ShowMessage(Localization.Resource.INVALID_PROXY_LOGIN);
            return await GetHttpClientHandler(url);
        }

        /// <summary>
        /// Returns a HttpClient that uses the proxy.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<HttpClient> GetHttpClient(string url)
        {
            // A cancelled prompt returns the default handler, so the null check is only a guard.
            var handler = await GetHttpClientHandler(url);
            if (handler == null)
            {
                handler = _defaultHandler;
            }

            // The handler is the cached or shared one, so disposing this client leaves it open.
            return new HttpClient(handler, false);
        }

        /// <summary>
        /// Asks user for credentials. Won't show login window multiple times.
        /// </summary>
        /// <returns></returns>
        private static async Task<Credential> AskUserForProxyCredentials()
        {
            Log.Information("Asking for proxy credentials");
            var systemCredentials = CredentialManager.ReadCredential(CredentialsTarget);

            if (systemCredentials != null)
                return systemCredentials;

            try
            {
                // We need to wait because the Credential window takes a bit to close.
                await Task.Delay(300);

                // This will bring focus to the new password screen even if the old one is still closing
                var result = CredentialManager.PromptForCredentials(
                        Process.GetCurrentProcess().MainWindowHandle,
                        null,
                        Localization.Resource.ENTER_PROXY_CREDENTIALS,
                        null,
                        CredentialSaveOption.Selected);
                
                if (result == null)
                    Log.Information("Failed to set proxy credentials: no credentials supplied");
                else
                {
                    // Saved only when the user ticked the save option in the prompt; otherwise the
                    // login lasts for this process only.
                    if (result.CredentialSaved == CredentialSaveOption.Selected)
                        CredentialManager.WriteCredential(CredentialsTarget, result.UserName, result.Password, CredentialPersistence.LocalMachine);

                    Log.Information("Proxy credentials set successfully");
                    // Wrapped in a Credential so callers get the same type whether it came from
                    // the store or the prompt.
                    return new Credential(
                        CredentialType.Generic,
                        CredentialsTarget,
                        result.UserName,
                        result.Password,
                        "");
                }


            }
            catch (Exception e)
            {
                Log.Information(e, "Failed to set proxy credentials");
            }

            return null;
           
        }

        private static HttpClientHandler GetDefaultHttpClientHandler()
        {
            return new HttpClientHandler
            {
                MaxConnectionsPerServer = 50
            };
        }

        /// <summary>
        /// Returns true if the request is successful or is forbidden meaning that
        /// it was able to dial out to the server.
        /// 
        /// 407 would mean we most likely need the proxy.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="httpClientHandler"></param>
        /// <returns></returns>
        private static async Task<bool> TryConnectAsync(string url, HttpClientHandler httpClientHandler)
        {
            try
            {
                var httpClient = new HttpClient(httpClientHandler);
                var result = await httpClient.GetAsync(url).ConfigureAwait(false);
                Log.Debug($"Response is {result.StatusCode}");
                // Any status but 407, even 403 or 404, counts as reaching the server; only a proxy
                // authentication demand means a proxy login is needed.
                return result.StatusCode != HttpStatusCode.ProxyAuthenticationRequired;
            }
            catch (Exception ex)
            {
                // Network failures also count as not connected, which leads to the proxy check.
                Log.Error($"Unable to connect to URL: {ex}");
            }

            return false;
        }
    }
}
