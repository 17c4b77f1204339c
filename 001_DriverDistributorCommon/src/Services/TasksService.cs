using DriverDistributor.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Saves and loads KDD task files as JSON. Settings passwords go through EncryptionCheck on
    /// save and DecryptionCheck on load.
    /// </summary>
    public class TasksService : ITasksService
    {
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
            // The JSON round trip makes a deep copy, so encrypting passwords below leaves the
            // caller's tasks unchanged. Only members that Json.NET serializes are copied, and a
            // null list stays null and is saved as null.
            var tempDriverTasks = CopyTasksToTemp(driverTasks);

            if (tempDriverTasks?.Count > 0)
            {
                foreach (var driverTask in tempDriverTasks)
                {
                    // Settings of DELETE tasks are left untouched on both save and load.
                    if (driverTask.Type != DriverAction.DELETE)
                    {
                        var settingsTask = driverTask.Settings;

                        if (settingsTask?.KNMIntegration?.Password != null)
                        {
                            // These six fields mirror those in LoadDriverTaskFile, so a new
                            // password field has to be added to both.
                            settingsTask.KNMIntegration.Password = _aesGcmEncryptionService.EncryptionCheck(settingsTask.KNMIntegration.Password);
                        }

                        if (settingsTask?.LockSettingInfo?.LockSettingPassword != null)
                        {
                            settingsTask.LockSettingInfo.LockSettingPassword = _aesGcmEncryptionService.EncryptionCheck(settingsTask.LockSettingInfo.LockSettingPassword);
                        }

                        if (settingsTask?.JobStorageInfo?.SpecificPassword != null)
                        {
                            settingsTask.JobStorageInfo.SpecificPassword = _aesGcmEncryptionService.EncryptionCheck(settingsTask.JobStorageInfo.SpecificPassword);
                        }

                        if (settingsTask?.JobStorageInfo?.BoxSpecificPassword != null)
                        {
                            settingsTask.JobStorageInfo.BoxSpecificPassword = _aesGcmEncryptionService.EncryptionCheck(settingsTask.JobStorageInfo.BoxSpecificPassword);
                        }

                        if (settingsTask?.UserLoginData?.SpecificNamePassword != null)
                        {
                            settingsTask.UserLoginData.SpecificNamePassword = _aesGcmEncryptionService.EncryptionCheck(settingsTask.UserLoginData.SpecificNamePassword);
                        }

                        if (settingsTask?.PasswordProtectSetting?.ProtectAdminSettingsPassword != null)
                        {
                            settingsTask.PasswordProtectSetting.ProtectAdminSettingsPassword = _aesGcmEncryptionService.EncryptionCheck(settingsTask.PasswordProtectSetting.ProtectAdminSettingsPassword);
                        }
                    }
                }
            }

            // Holder credentials are always saved empty, and Silent is always saved as false.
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

        /// <summary>
        /// Writes the holder as given, overwriting any existing file, with no password handling.
        /// Returns the JSON written.
        /// </summary>
        public string SaveDriverTaskFile(DriverTaskHolder driverTaskHolder, string location)
        {
            var jsonString = JsonConvert.SerializeObject(driverTaskHolder, Formatting.Indented);
            File.WriteAllText(location, jsonString);

            return jsonString;
        }

        public static List<DriverTask> CopyTasksToTemp(List<DriverTask> driverTasks)
        {
            var serializedData = JsonConvert.SerializeObject(driverTasks);
            return JsonConvert.DeserializeObject<List<DriverTask>>(serializedData);
        }

        /// <summary>
        /// Returns null when the file is not valid task JSON or when any decryption fails, and
        /// partial results are discarded. Only the task list is returned.
        /// </summary>
        public List<DriverTask> LoadDriverTaskFile(string location)
        {
            if (!File.Exists(location))
            {
                throw new FileNotFoundException("KDD file not found!");
            }

            // Read errors from ParseJSON happen outside the try and propagate.
            var kddTaskData = ParseJSON(location);

            try
            {
                if (kddTaskData != null)
                {
                    // A failure here, as on any field below, makes the whole load return null.
                    kddTaskData.Password = _aesGcmEncryptionService.DecryptionCheck(kddTaskData.Password);

                    if (kddTaskData?.DriverTasks?.Count > 0)
                    {
                        foreach (var driverTask in kddTaskData.DriverTasks)
                        {

                            if (driverTask.Type != DriverAction.DELETE)
                            {

                                var settingsTask = driverTask.Settings;

                                if (settingsTask?.KNMIntegration?.Password != null)
                                {
                                    settingsTask.KNMIntegration.Password = _aesGcmEncryptionService.DecryptionCheck(settingsTask.KNMIntegration.Password);
                                }

                                if (settingsTask?.LockSettingInfo?.LockSettingPassword != null)
                                {
                                    settingsTask.LockSettingInfo.LockSettingPassword = _aesGcmEncryptionService.DecryptionCheck(settingsTask.LockSettingInfo.LockSettingPassword);
                                }

                                if (settingsTask?.JobStorageInfo?.SpecificPassword != null)
                                {
                                    settingsTask.JobStorageInfo.SpecificPassword = _aesGcmEncryptionService.DecryptionCheck(settingsTask.JobStorageInfo.SpecificPassword);
                                }

                                if (settingsTask?.JobStorageInfo?.BoxSpecificPassword != null)
                                {
                                    settingsTask.JobStorageInfo.BoxSpecificPassword = _aesGcmEncryptionService.DecryptionCheck(settingsTask.JobStorageInfo.BoxSpecificPassword);
                                }

                                if (settingsTask?.UserLoginData?.SpecificNamePassword != null)
                                {
                                    settingsTask.UserLoginData.SpecificNamePassword = _aesGcmEncryptionService.DecryptionCheck(settingsTask.UserLoginData.SpecificNamePassword);
                                }

                                if (settingsTask?.PasswordProtectSetting?.ProtectAdminSettingsPassword != null)
                                {
                                    settingsTask.PasswordProtectSetting.ProtectAdminSettingsPassword = _aesGcmEncryptionService.DecryptionCheck(settingsTask.PasswordProtectSetting.ProtectAdminSettingsPassword);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return kddTaskData?.DriverTasks;
        }

        /// <summary>
        /// Returns null for malformed JSON and for a file holding the literal null. Read errors
        /// still throw.
        /// </summary>
        public DriverTaskHolder ParseJSON(string location)
        {
            var text = File.ReadAllText(location);
            DriverTaskHolder driverTasks;

            try
            {
                driverTasks = JsonConvert.DeserializeObject<DriverTaskHolder>(text);
            }
            catch (Exception)
            {
                return null;
            }

            if (driverTasks == null)
            {
                return null;
            } 

            return driverTasks;
        }
    }
}
