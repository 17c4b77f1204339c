/*
 * Saves and loads KDD task files as JSON, wrapping driver tasks in a DriverTaskHolder. Saving
 * deep-copies the tasks and passes six password fields of each non-DELETE task through the
 * injected encryption service before writing. Loading parses the file and passes the holder
 * password and the same six fields through the decryption check. Deserialization and decryption
 * failures on load yield null, while a missing file or a read error throws.
 */
using DriverDistributor.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace DriverDistributor.Common.Services
{
    public class TasksService : ITasksService
    {
        /// <summary>
        /// The injected encryption service is the only state, used by both the save and the load
        /// password passes.
        /// </summary>
        private readonly IAesGcmEncryptionService _aesGcmEncryptionService;

        public TasksService(IAesGcmEncryptionService aesGcmEncryptionService)
        {
            _aesGcmEncryptionService = aesGcmEncryptionService;
        }

        /// <summary>
        /// Saves KDD file with provided task
        /// </summary>
        /// <param name="driverTasks">Tasks to save</param>
        /// <param name="location">Target file location</param>
        public string SaveDriverTaskFile(List<DriverTask> driverTasks, string location)
        {
            // The JSON round trip gives a separate copy, so encrypting passwords here leaves the
            // caller's tasks unchanged; a null list comes back null and is saved as null
            // DriverTasks.
            var tempDriverTasks = CopyTasksToTemp(driverTasks);

            if (tempDriverTasks?.Count > 0)
            {
                foreach (var driverTask in tempDriverTasks)
                {
                    // DELETE tasks keep their settings as they are, matching the load path, which
                    // also skips them.
                    if (driverTask.Type != DriverAction.DELETE)
                    {
                        var settings = driverTask.Settings;

                        if (settings?.KNMIntegration?.Password != null)
                        {
                            // Each password field is run through EncryptionCheck only when its
                            // whole chain of settings objects and the value itself are non-null.
                            settings.KNMIntegration.Password = _aesGcmEncryptionService.EncryptionCheck(settings.KNMIntegration.Password);
                        }

                        if (settings?.LockSettingInfo?.LockSettingPassword != null)
                        {
                            settings.LockSettingInfo.LockSettingPassword = _aesGcmEncryptionService.EncryptionCheck(settings.LockSettingInfo.LockSettingPassword);
                        }

                        if (settings?.JobStorageInfo?.SpecificPassword != null)
                        {
                            settings.JobStorageInfo.SpecificPassword = _aesGcmEncryptionService.EncryptionCheck(settings.JobStorageInfo.SpecificPassword);
                        }

                        if (settings?.JobStorageInfo?.BoxSpecificPassword != null)
                        {
                            settings.JobStorageInfo.BoxSpecificPassword = _aesGcmEncryptionService.EncryptionCheck(settings.JobStorageInfo.BoxSpecificPassword);
                        }

                        if (settings?.UserLoginData?.SpecificNamePassword != null)
                        {
                            settings.UserLoginData.SpecificNamePassword = _aesGcmEncryptionService.EncryptionCheck(settings.UserLoginData.SpecificNamePassword);
                        }

                        if (settings?.PasswordProtectSetting?.ProtectAdminSettingsPassword != null)
                        {
                            settings.PasswordProtectSetting.ProtectAdminSettingsPassword = _aesGcmEncryptionService.EncryptionCheck(settings.PasswordProtectSetting.ProtectAdminSettingsPassword);
                        }
                    }
                }
            }

            // The holder is written with Silent false and empty domain, user and password values.
            var driverTaskHolder = new DriverTaskHolder
            {
                Silent = false,
                DomainName = "",
                UserName = "",
                Password = "",
                DriverTasks = tempDriverTasks
            };

            return SaveDriverTaskFile(driverTaskHolder, location);
        }

        public string SaveDriverTaskFile(DriverTaskHolder driverTaskHolder, string location)
        {
            var jsonString = JsonConvert.SerializeObject(driverTaskHolder, Formatting.Indented);
            // WriteAllText overwrites any existing file at location, and the same indented JSON
            // text is returned to the caller.
            File.WriteAllText(location, jsonString);

            return jsonString;
        }

        public static List<DriverTask> CopyTasksToTemp(List<DriverTask> driverTasks)
        {
            // Only what Json.NET serializes survives the copy, so members it ignores are missing
            // from the saved tasks.
            var serializedData = JsonConvert.SerializeObject(driverTasks);
            return JsonConvert.DeserializeObject<List<DriverTask>>(serializedData);
        }

        public List<DriverTask> LoadDriverTaskFile(string location)
        {
            // A missing file throws FileNotFoundException, unlike parse and decryption failures,
            // which become null.
            if (!File.Exists(location))
            {
                throw new FileNotFoundException("KDD file not found!");
            }

            // ParseJSON returns null for text that is not valid JSON for a DriverTaskHolder, which
            // makes this method return null.
            var kddTaskData = ParseJSON(location);

            try
            {
                if (kddTaskData != null)
                {
                    // The holder password is decrypted before the tasks, and a failure there stops
                    // the whole load.
                    kddTaskData.Password = _aesGcmEncryptionService.DecryptionCheck(kddTaskData.Password);

                    if (kddTaskData?.DriverTasks?.Count > 0)
                    {
                        foreach (var driverTask in kddTaskData.DriverTasks)
                        {

                            // Passwords are decrypted in place on the parsed objects, which are
                            // then returned directly.
                            if (driverTask.Type != DriverAction.DELETE)
                            {

                                var settings = driverTask.Settings;

                                if (settings?.KNMIntegration?.Password != null)
                                {
                                    settings.KNMIntegration.Password = _aesGcmEncryptionService.DecryptionCheck(settings.KNMIntegration.Password);
                                }

                                if (settings?.LockSettingInfo?.LockSettingPassword != null)
                                {
                                    settings.LockSettingInfo.LockSettingPassword = _aesGcmEncryptionService.DecryptionCheck(settings.LockSettingInfo.LockSettingPassword);
                                }

                                if (settings?.JobStorageInfo?.SpecificPassword != null)
                                {
                                    settings.JobStorageInfo.SpecificPassword = _aesGcmEncryptionService.DecryptionCheck(settings.JobStorageInfo.SpecificPassword);
                                }

                                if (settings?.JobStorageInfo?.BoxSpecificPassword != null)
                                {
                                    settings.JobStorageInfo.BoxSpecificPassword = _aesGcmEncryptionService.DecryptionCheck(settings.JobStorageInfo.BoxSpecificPassword);
                                }

                                if (settings?.UserLoginData?.SpecificNamePassword != null)
                                {
                                    settings.UserLoginData.SpecificNamePassword = _aesGcmEncryptionService.DecryptionCheck(settings.UserLoginData.SpecificNamePassword);
                                }

                                if (settings?.PasswordProtectSetting?.ProtectAdminSettingsPassword != null)
                                {
                                    settings.PasswordProtectSetting.ProtectAdminSettingsPassword = _aesGcmEncryptionService.DecryptionCheck(settings.PasswordProtectSetting.ProtectAdminSettingsPassword);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any decryption error discards all tasks and returns null, so callers cannot tell
                // it apart from an unreadable file.
                return null;
            }

            return kddTaskData?.DriverTasks;
        }

        public DriverTaskHolder ParseJSON(string location)
        {
            // Reading happens outside the try, so I/O errors propagate while only deserialization
            // errors become null.
            var text = File.ReadAllText(location);
            DriverTaskHolder driverTaskHolder;

            try
            {
                driverTaskHolder = JsonConvert.DeserializeObject<DriverTaskHolder>(text);
            }
            catch (Exception)
            {
                return null;
            }

            return driverTaskHolder;
        }
    }
}
