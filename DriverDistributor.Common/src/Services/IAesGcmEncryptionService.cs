/*
 * Declares two string-in, string-out checks, one encrypting and one decrypting.
 */
namespace DriverDistributor.Common.Services
{
    public interface IAesGcmEncryptionService
    {
        string EncryptionCheck(string plainText);

        string DecryptionCheck(string combinationKey);
    }
}
