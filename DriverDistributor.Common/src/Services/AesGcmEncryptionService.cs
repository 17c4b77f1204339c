/*
 * Encrypts and decrypts strings with AES-GCM through BouncyCastle, using a random 32-byte key kept
 * Base64-encoded in the machine-level DriverKeys environment variable. EncryptionCheck first calls
 * LoadKeys, which requires a Windows administrator and creates the key only when the variable is
 * empty. Encrypt then draws a fresh 12-byte nonce and splits the cipher output into ciphertext and
 * a 16-byte tag. The three parts travel as one string, each Base64-encoded and joined by '|',
 * which DecryptionCheck splits back apart for Decrypt. Decrypt reads the same variable but falls
 * back to a key.bin file beside the executing assembly when it is unset.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using System.IO;
using System.Reflection;
using Serilog;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Engines;
using System.Security.Principal;

namespace DriverDistributor.Common.Services
{
    public class AesGcmEncryptionService : IAesGcmEncryptionService
    {
        public string EncryptionCheck(string plainText)
        {
            // Empty input returns an empty string, and null or the literal text "null" returns
            // null, so these values never reach the key or cipher code.
            if (plainText == string.Empty)
                return "";

            if (plainText == null || plainText == "null")
                return null;

            try
            {
                // LoadKeys must run first, because Encrypt throws when DriverKeys is unset and
                // only LoadKeys creates the key.
                LoadKeys();

                var (cipherText, nonce, tag) = Encrypt(plainText);

                // Example: a 5-byte plaintext gives 8 Base64 characters of ciphertext, 16 for the
                // 12-byte nonce and 24 for the 16-byte tag. Base64 never contains '|', so the
                // separator cannot be confused with data.
                return $"{Convert.ToBase64String(cipherText)}|{Convert.ToBase64String(nonce)}|{Convert.ToBase64String(tag)}";
            }
            catch (CryptographicException ex)
            {
                // Each catch rethrows the same exception type with a generic message and keeps the
                // original as the inner exception.
                throw new CryptographicException($"Error occured on password encryption!", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new UnauthorizedAccessException($"Error occured on password encryption!", ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error occured on password encryption!", ex);
            }
        }

        public string DecryptionCheck(string combinationKey)
        {
            if (combinationKey == string.Empty)
                return "";

            if (combinationKey == null)
                return null;

            try
            {
                // This expects the ciphertext|nonce|tag layout built by EncryptionCheck. Fewer
                // than three parts raises IndexOutOfRangeException, which the general catch wraps.
                var keyParts = combinationKey.Split('|');
                var cipherText = Convert.FromBase64String(keyParts[0]);
                var nonce = Convert.FromBase64String(keyParts[1]);
                var tag = Convert.FromBase64String(keyParts[2]);

                return Decrypt(cipherText, nonce, tag);
            }
            catch (CryptographicException ex)
            {
                throw new CryptographicException($"Error occured on password decryption!", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new UnauthorizedAccessException($"Error occured on password decryption!", ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error occured on password decryption!", ex);
            }
        }

        private static (byte[] cipherText, byte[] nonce, byte[] tag) Encrypt(string plainText)
        {
            byte[] key;
            // Machine scope reads the system-wide value that LoadKeys writes, not the current
            // process environment, so a key created earlier in the same process is found.
            var envVariableKey = Environment.GetEnvironmentVariable("DriverKeys", EnvironmentVariableTarget.Machine);

            if (!string.IsNullOrEmpty(envVariableKey))
            {
                key = Convert.FromBase64String(envVariableKey);
            }
            else
            {
                throw new Exception($"Keys are not found!");
            }

            // A fresh random nonce is drawn on each call and returned with the ciphertext so that
            // Decrypt can reuse it.
            var nonce = new byte[12];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonce);
            }

            var plaintextBytes = Encoding.UTF8.GetBytes(plainText);
            // BouncyCastle GCM writes the ciphertext followed by the authentication tag into one
            // buffer, so room is left for the 16-byte tag.
            var cipherTextWithTag = new byte[plaintextBytes.Length + 16];
            var gcm = new GcmBlockCipher(new AesEngine());
            // The 128 is the tag size in bits, which matches the 16 bytes split off below.
            var parameters = new AeadParameters(new KeyParameter(key), 128, nonce);

            gcm.Init(true, parameters);

            var len = gcm.ProcessBytes(plaintextBytes, 0, plaintextBytes.Length, cipherTextWithTag, 0);

            // DoFinal appends the tag after the len bytes already written. In GCM the ciphertext
            // is the same length as the plaintext.
            gcm.DoFinal(cipherTextWithTag, len);

            var cipherText = new byte[plaintextBytes.Length];
            var tag = new byte[16];

            // Example: for 5 plaintext bytes, the 21-byte buffer splits into bytes 0 to 4 as
            // ciphertext and bytes 5 to 20 as the tag.
            Buffer.BlockCopy(cipherTextWithTag, 0, cipherText, 0, plaintextBytes.Length);
            Buffer.BlockCopy(cipherTextWithTag, plaintextBytes.Length, tag, 0, 16);

            return (cipherText, nonce, tag);
        }

        private static string Decrypt(byte[] cipherText, byte[] nonce, byte[] tag)
        {
            byte[] key;
            var envVariableKey = Environment.GetEnvironmentVariable("DriverKeys", EnvironmentVariableTarget.Machine);

            if (!string.IsNullOrEmpty(envVariableKey))
            {
                key = Convert.FromBase64String(envVariableKey);
            }
            else
            {
                // Only Decrypt has this file fallback, while Encrypt requires the environment
                // variable.
                var keyFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "key.bin");

                if (File.Exists(keyFilePath))
                {
                    key = File.ReadAllBytes(keyFilePath);
                }
                else
                {
                    Log.Error("Key is missing!");
                    throw new FileNotFoundException($"Keys are not found!");
                }
            }

            var plainText = new byte[cipherText.Length];
            var gcm = new GcmBlockCipher(new AesEngine());
            // The tag size is taken from the stored tag, so a 16-byte tag gives 128 bits.
            var parameters = new AeadParameters(new KeyParameter(key), tag.Length * 8, nonce);

            gcm.Init(false, parameters);

            // GCM decryption takes the ciphertext and tag as one input, which reverses the split
            // done in Encrypt.
            var cipherTextWithTag = cipherText.Concat(tag).ToArray();
            var len = gcm.ProcessBytes(cipherTextWithTag, 0, cipherTextWithTag.Length, plainText, 0);

            // DoFinal verifies the tag and throws if the key, nonce, ciphertext or tag do not
            // match.
            gcm.DoFinal(plainText, len);

            return Encoding.UTF8.GetString(plainText);
        }

        private static void LoadKeys()
        {
            // set the environment variable to the key if it is not set
            if(!IsUserAdministrator())
            {
                // Writing a machine-level variable needs administrator rights, so this check runs
                // on every encryption, even when the key already exists.
                throw new UnauthorizedAccessException("Account is not Admin");
            }

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DriverKeys", EnvironmentVariableTarget.Machine)))
            {
                // Generate key
                byte[] key = new byte[32];

                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(key);
                }

                var keyString = Convert.ToBase64String(key);

                // The key is generated only when the variable is unset, so an existing key is
                // never replaced and earlier ciphertexts can still be decrypted.
                Environment.SetEnvironmentVariable("DriverKeys", keyString, EnvironmentVariableTarget.Machine);
                Log.Information("Keys are set!");
            }
        }

        private static bool IsUserAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
