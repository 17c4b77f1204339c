/*
 * Checks the AES-GCM password handling and the task-file round trip. Encrypt builds passwords with
 * BouncyCastle in the cipher|nonce|tag form the library reads. It uses the same 32-byte key the
 * constructor writes to key.bin beside the library. This lets decryption inside
 * AesGcmEncryptionService, and inside TasksService when loading task files, be checked against
 * known plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Services;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace DriverDistributor.Tests
{
    public class TaskFilesAndPasswordsTests : IDisposable
    {
        /// <summary>
        /// 32 ASCII bytes, an AES-256 key; Encrypt and the library must read the same bytes.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
        private readonly TestFiles _files = new TestFiles();
        private readonly AesGcmEncryptionService _encryption = new AesGcmEncryptionService();

        public TaskFilesAndPasswordsTests()
        {
            // Without the machine-wide key, decryption reads key.bin beside the library.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(typeof(TasksService).Assembly.Location), "key.bin"), Key);
        }

        /// <summary>"cipher|nonce|tag" in Base64, as the library stores a password.</summary>
        private static string Encrypt(string plainText)
        {
            // Twelve ASCII bytes, the 96-bit GCM nonce.
            var nonce = Encoding.ASCII.GetBytes("nonce-12byte");
            var input = Encoding.UTF8.GetBytes(plainText);
            // Room for the cipher text, as long as the input, plus the 16-byte tag; for "s3cret"
            // that is 6 + 16 = 22 bytes.
            var output = new byte[input.Length + 16];
            var gcm = new GcmBlockCipher(new AesEngine());
            // 128 is the tag size in bits.
            gcm.Init(true, new AeadParameters(new KeyParameter(Key), 128, nonce));
            // DoFinal writes after the bytes ProcessBytes already produced and appends the tag.
            gcm.DoFinal(output, gcm.ProcessBytes(input, 0, input.Length, output, 0));
            // The first input.Length bytes are cipher text and the last 16 the tag; for "s3cret",
            // bytes 0 to 5 and 6 to 21.
            return Convert.ToBase64String(output, 0, input.Length) + "|" + Convert.ToBase64String(nonce) + "|" + Convert.ToBase64String(output, input.Length, 16);
        }

        [Fact]
        public void DecryptsAStoredPassword()
        {
            Assert.Equal("s3cret pässword", _encryption.DecryptionCheck(Encrypt("s3cret pässword")));
            // Empty and null pass through unchanged in both directions, and the text "null"
            // encrypts to null.
            Assert.Equal("", _encryption.DecryptionCheck(""));
            Assert.Null(_encryption.DecryptionCheck(null));
            Assert.Equal("", _encryption.EncryptionCheck(""));
            Assert.Null(_encryption.EncryptionCheck("null"));
        }

        [Fact]
        public void RefusesATamperedOrMalformedPassword()
        {
            var parts = Encrypt("s3cret").Split('|');
            // Keeps cipher text and nonce but swaps in another tag, so authentication fails.
            var wrongTag = parts[0] + "|" + parts[1] + "|" + Convert.ToBase64String(new byte[16]);
            Assert.Equal("Error occured on password decryption!", Assert.Throws<Exception>(() => _encryption.DecryptionCheck(wrongTag)).Message);
            // Without the separators there is no nonce or tag, and this throws as well.
            Assert.Throws<Exception>(() => _encryption.DecryptionCheck(parts[0]));
        }

        [Fact]
        public void SavesAndLoadsATaskFile()
        {
            var service = new TasksService(_encryption);
            var location = Path.Combine(_files.Root, "tasks.kdd");
            var tasks = new List<DriverTask>
            {
                new DriverTask { Type = DriverAction.INSTALL, FilterType = "Model", Settings = new TaskSettings { PrinterName = "Office", Duplex = "LongEdge" } },
                // DELETE tasks keep their settings as they are, passwords included.
                new DriverTask { Type = DriverAction.DELETE, FilterValue = "Old", Settings = new TaskSettings { KNMIntegration = new KNMData { Password = "plain" } } },
            };

            // SaveDriverTaskFile returns the JSON it wrote, which the next lines compare with the
            // file.
            var json = service.SaveDriverTaskFile(tasks, location);
            var holder = service.ParseJSON(location);
            Assert.Equal(json, File.ReadAllText(location));
            Assert.False(holder.Silent);
            // A saved file carries an empty holder password and is not silent.
            Assert.Equal("", holder.Password);

            var loaded = service.LoadDriverTaskFile(location);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("Office", loaded[0].Settings.PrinterName);
            Assert.Equal(DriverAction.DELETE, loaded[1].Type);
            Assert.Equal("plain", loaded[1].Settings.KNMIntegration.Password);
            // CopyTasksToTemp gives each copy its own settings object, so edits to the copies
            // leave the originals alone.
            Assert.NotSame(tasks[0].Settings, TasksService.CopyTasksToTemp(tasks)[0].Settings);
        }

        [Fact]
        public void LoadingDecryptsPasswordsAndRejectsBadFiles()
        {
            var service = new TasksService(_encryption);
            var holder = new DriverTaskHolder
            {
                Password = Encrypt("holder"),
                DriverTasks = new List<DriverTask> { new DriverTask { Type = DriverAction.CONFIGURE, Settings = new TaskSettings { KNMIntegration = new KNMData { Password = Encrypt("knm") } } } },
            };
            var good = _files.Write("good.kdd", JsonConvert.SerializeObject(holder));
            // Loading decrypts the KNM password stored in cipher|nonce|tag form.
            Assert.Equal("knm", service.LoadDriverTaskFile(good)[0].Settings.KNMIntegration.Password);

            holder.DriverTasks[0].Settings.KNMIntegration.Password = "not|encrypted|x";
            // The password has the three-part shape but does not decrypt, so loading returns null
            // instead of throwing.
            Assert.Null(service.LoadDriverTaskFile(_files.Write("tampered.kdd", JsonConvert.SerializeObject(holder))));
            // Truncated JSON also gives null.
            Assert.Null(service.LoadDriverTaskFile(_files.Write("malformed.kdd", "{ \"tasks\": [")));
            // A missing file is the one case that throws.
            Assert.Throws<FileNotFoundException>(() => service.LoadDriverTaskFile(Path.Combine(_files.Root, "missing.kdd")));
        }

        public void Dispose() => _files.Dispose();
    }
}
