/*
 * Backs the driver settings pages of a WPF dialog. It listens on the MVVM Light messenger for the
 * chosen driver, device, saved settings, reset and validation switches, fills option collections
 * from the driver's settings file and from the plugin, profile and port services, and after nearly
 * every property change rebuilds a full TaskSettings snapshot and sends it back as a
 * SelectedSettingsMessage. Because this class also receives that message,
 * IsSelectedDeviceAddOrModified is raised around each send so SetSelectedSettings skips its own
 * echo. SelectedDriverMessage needs to arrive before SelectedDeviceMessage, since device handling
 * reads SelectedDriver. Lock checkboxes are tied by property name to lockSettingPairs keys.
 */
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Common.Services;
using DriverDistributor.Common.Services.DriverSettings;
using DriverDistributor.Common.Utils;
using DriverDistributor.Common.Views.DriverSettings;
using DriverDistributor.Localization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DriverDistributor.Common.ViewModels.DriverSettings
{
    /// <summary>
    /// Every settable property follows one pattern: a name constant, a backing field, and a setter
    /// that calls MVVM Light's Set, which raises PropertyChanged only when the value differs, then
    /// runs follow-up work such as UpdateTaskSettingsIfPossible. That follow-up work runs even when
    /// Set saw no change, so reassigning the same value still sends a fresh snapshot.
    /// </summary>
    public class DriverSettingsViewModel : ViewModelBase
    {
        #region Lock Settings

        /// <summary>
        /// Maps each lock key, the strings stored in LockSettingData.SettingsToLock and
        /// SettingsToUnlock, to the names of its two checkbox properties: index 0 is the lock
        /// property, index 1 the unlock property. PopulateToLockList, ClearLockSettingOptions and
        /// ReadDataFromLockSettings look these names up with reflection and skip any that do not
        /// resolve to a public bool property, so renaming a property without its constant makes
        /// that key drop out of the lists.
        /// </summary>
        Dictionary<string, List<string>> lockSettingPairs = new Dictionary<string, List<string>>()
        {
            { "BLACKNWHITE", new List<string>() { IsLockCheckedBlackAndWhiteModePropertyName, IsUnlockCheckedBlackAndWhiteModePropertyName } },
            { "ECOPRINT", new List<string>() { IsLockCheckedEcoprintPropertyName, IsUnlockCheckedEcoprintPropertyName } },
            { "DUPLEX", new List<string>() { IsLockCheckedDuplexPropertyName, IsUnlockCheckedDuplexPropertyName } },
            { "NUP", new List<string>() { IsLockCheckedMultiPagesPropertyName, IsUnlockCheckedMultiPagesPropertyName } },
            { "ASSOCIATEPROFILE", new List<string>() { IsLockCheckedProfilePropertyName, IsUnlockCheckedProfilePropertyName } },
            { "JOBTAB", new List<string>() { IsLockCheckedJobTabPropertyName, IsUnlockCheckedJobTabPropertyName } },
            { "WATERMARK", new List<string>() { IsLockCheckedWatermarkPropertyName, IsUnlockCheckedWatermarkPropertyName } },
            { "SECURITY", new List<string>() { IsLockCheckedSecWatermarkPropertyName, IsUnlockCheckedSecWatermarkPropertyName } },
        };

        public const string IsLockCheckedBlackAndWhiteModePropertyName = "IsLockCheckedBlackAndWhiteMode";
        bool _isLockCheckedBlackAndWhiteMode;
        /// <summary>
        /// The lock and unlock flags of one key are kept opposite. After Set, PopulateToLockList
        /// rebuilds both key lists, then if the pair holds equal values the partner is flipped.
        /// Example: Lock false, Unlock true, Lock set to true: both are now true, so Unlock becomes
        /// false, and the Unlock setter then sees true against false and stops. Unchecking Lock
        /// while Unlock is false likewise turns Unlock on. Outside ClearLockSettingOptions the pair
        /// therefore always ends up different.
        /// </summary>
        public bool IsLockCheckedBlackAndWhiteMode
        {

            get
            {
                return _isLockCheckedBlackAndWhiteMode;
            }

            set
            {
                Set(IsLockCheckedBlackAndWhiteModePropertyName, ref _isLockCheckedBlackAndWhiteMode, value);
                PopulateToLockList();
                // isFromClearSettingLock is raised by ClearLockSettingOptions so that switching
                // this flag off there does not turn the partner on; that is the only way a pair
                // reaches both false after starting.
                if (!isFromClearSettingLock && IsUnlockCheckedBlackAndWhiteMode == IsLockCheckedBlackAndWhiteMode)
                {
                    IsUnlockCheckedBlackAndWhiteMode = !IsLockCheckedBlackAndWhiteMode;
                }
            }
        }
        public const string IsUnlockCheckedBlackAndWhiteModePropertyName = "IsUnlockCheckedBlackAndWhiteMode";
        bool _isUnlockCheckedBlackAndWhiteMode;
        /// <summary>
        /// Unlock half of the BLACKNWHITE key, mirroring the lock setter. One click runs
        /// PopulateToLockList twice, once in each setter, and the second run sees the final state
        /// of the pair.
        /// </summary>
        public bool IsUnlockCheckedBlackAndWhiteMode
        {

            get
            {
                return _isUnlockCheckedBlackAndWhiteMode;
            }

            set
            {
                Set(IsUnlockCheckedBlackAndWhiteModePropertyName, ref _isUnlockCheckedBlackAndWhiteMode, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedBlackAndWhiteMode == IsUnlockCheckedBlackAndWhiteMode)
                {
                    IsLockCheckedBlackAndWhiteMode = !IsUnlockCheckedBlackAndWhiteMode;
                }
            }
        }
        public const string IsLockCheckedEcoprintPropertyName = "IsLockCheckedEcoprint";
        bool _isLockCheckedEcoprint;
        /// <summary>
        /// Lock flag for the ECOPRINT key, kept opposite to IsUnlockCheckedEcoprint by the same
        /// flip rule as the black-and-white pair.
        /// </summary>
        public bool IsLockCheckedEcoprint
        {

            get
            {
                return _isLockCheckedEcoprint;
            }

            set
            {
                Set(IsLockCheckedEcoprintPropertyName, ref _isLockCheckedEcoprint, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedEcoprint == IsLockCheckedEcoprint)
                {
                    IsUnlockCheckedEcoprint = !IsLockCheckedEcoprint;
                }
            }
        }
        public const string IsUnlockCheckedEcoprintPropertyName = "IsUnlockCheckedEcoprint";
        bool _isUnlockCheckedEcoprint;
        /// <summary>
        /// Unlock flag for the ECOPRINT key; setting it flips IsLockCheckedEcoprint whenever the
        /// two would otherwise hold the same value.
        /// </summary>
        public bool IsUnlockCheckedEcoprint
        {

            get
            {
                return _isUnlockCheckedEcoprint;
            }

            set
            {
                Set(IsUnlockCheckedEcoprintPropertyName, ref _isUnlockCheckedEcoprint, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedEcoprint == IsUnlockCheckedEcoprint)
                {
                    IsLockCheckedEcoprint = !IsUnlockCheckedEcoprint;
                }
            }
        }
        public const string IsLockCheckedDuplexPropertyName = "IsLockCheckedDuplex";
        bool _isLockCheckedDuplex;
        /// <summary>
        /// Lock flag for the DUPLEX lock key; this key only feeds the lock lists and is separate
        /// from the Duplex radio selection further down.
        /// </summary>
        public bool IsLockCheckedDuplex
        {

            get
            {
                return _isLockCheckedDuplex;
            }

            set
            {
                Set(IsLockCheckedDuplexPropertyName, ref _isLockCheckedDuplex, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedDuplex == IsLockCheckedDuplex)
                {
                    IsUnlockCheckedDuplex = !IsLockCheckedDuplex;
                }
            }
        }
        public const string IsUnlockCheckedDuplexPropertyName = "IsUnlockCheckedDuplex";
        bool _isUnlockCheckedDuplex;
        /// <summary>
        /// Unlock flag for the DUPLEX key, paired with IsLockCheckedDuplex through
        /// lockSettingPairs.
        /// </summary>
        public bool IsUnlockCheckedDuplex
        {

            get
            {
                return _isUnlockCheckedDuplex;
            }

            set
            {
                Set(IsUnlockCheckedDuplexPropertyName, ref _isUnlockCheckedDuplex, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedDuplex == IsUnlockCheckedDuplex)
                {
                    IsLockCheckedDuplex = !IsUnlockCheckedDuplex;
                }
            }
        }
        public const string IsLockCheckedMultiPagesPropertyName = "IsLockCheckedMultiPages";
        bool _isLockCheckedMultiPages;
        /// <summary>
        /// Lock flag for the NUP key, tied to IsUnlockCheckedMultiPages through lockSettingPairs.
        /// </summary>
        public bool IsLockCheckedMultiPages
        {

            get
            {
                return _isLockCheckedMultiPages;
            }

            set
            {
                Set(IsLockCheckedMultiPagesPropertyName, ref _isLockCheckedMultiPages, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedMultiPages == IsLockCheckedMultiPages)
                {
                    IsUnlockCheckedMultiPages = !IsLockCheckedMultiPages;
                }
            }
        }
        public const string IsUnlockCheckedMultiPagesPropertyName = "IsUnlockCheckedMultiPages";
        bool _isUnlockCheckedMultiPages;
        /// <summary>
        /// Unlock flag for the NUP key; flips IsLockCheckedMultiPages when both would be equal.
        /// </summary>
        public bool IsUnlockCheckedMultiPages
        {

            get
            {
                return _isUnlockCheckedMultiPages;
            }

            set
            {
                Set(IsUnlockCheckedMultiPagesPropertyName, ref _isUnlockCheckedMultiPages, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedMultiPages == IsUnlockCheckedMultiPages)
                {
                    IsLockCheckedMultiPages = !IsUnlockCheckedMultiPages;
                }
            }
        }
        public const string IsLockCheckedProfilePropertyName = "IsLockCheckedProfile";
        bool _isLockCheckedProfile;
        /// <summary>
        /// Lock flag for the ASSOCIATEPROFILE key, following the same pairing as the other lock
        /// flags.
        /// </summary>
        public bool IsLockCheckedProfile
        {

            get
            {
                return _isLockCheckedProfile;
            }

            set
            {
                Set(IsLockCheckedProfilePropertyName, ref _isLockCheckedProfile, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedProfile == IsLockCheckedProfile)
                {
                    IsUnlockCheckedProfile = !IsLockCheckedProfile;
                }
            }
        }
        public const string IsUnlockCheckedProfilePropertyName = "IsUnlockCheckedProfile";
        bool _isUnlockCheckedProfile;
        /// <summary>
        /// Unlock flag for the ASSOCIATEPROFILE key, paired with IsLockCheckedProfile.
        /// </summary>
        public bool IsUnlockCheckedProfile
        {

            get
            {
                return _isUnlockCheckedProfile;
            }

            set
            {
                Set(IsUnlockCheckedProfilePropertyName, ref _isUnlockCheckedProfile, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedProfile == IsUnlockCheckedProfile)
                {
                    IsLockCheckedProfile = !IsUnlockCheckedProfile;
                }
            }
        }
        public const string IsLockCheckedJobTabPropertyName = "IsLockCheckedJobTab";
        bool _isLockCheckedJobTab;
        /// <summary>
        /// Lock flag for the JOBTAB key. Besides the usual flip, turning either JOBTAB flag on also
        /// turns IsPasswordSettingChecked on, and the IsPasswordSettingChecked setter clears JOBTAB
        /// when the password option is turned off while enabled, so the two are kept together.
        /// </summary>
        public bool IsLockCheckedJobTab
        {

            get
            {
                return _isLockCheckedJobTab;
            }

            set
            {
                Set(IsLockCheckedJobTabPropertyName, ref _isLockCheckedJobTab, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedJobTab == IsLockCheckedJobTab)
                {
                    IsUnlockCheckedJobTab = !IsLockCheckedJobTab;
                }
                // Checked after the flip above, so it reads the final lock value.
                // PopulateToLockList has already put JOBTAB into ToLockList, which made
                // IsPasswordSettingsEnabled true, so the password option is enabled by the time it
                // is switched on here.
                if (IsLockCheckedJobTab && !IsPasswordSettingChecked)
                {
                    IsPasswordSettingChecked = true;
                }
            }
        }
        public const string IsUnlockCheckedJobTabPropertyName = "IsUnlockCheckedJobTab";
        bool _isUnlockCheckedJobTab;
        /// <summary>
        /// Unlock flag for the JOBTAB key, with the same extra password rule as the lock flag.
        /// </summary>
        public bool IsUnlockCheckedJobTab
        {

            get
            {
                return _isUnlockCheckedJobTab;
            }

            set
            {
                Set(IsUnlockCheckedJobTabPropertyName, ref _isUnlockCheckedJobTab, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedJobTab == IsUnlockCheckedJobTab)
                {
                    IsLockCheckedJobTab = !IsUnlockCheckedJobTab;
                }
                // Same password rule as the lock side: an unlock choice for JOBTAB also switches
                // the lock-setting password option on.
                if (IsUnlockCheckedJobTab && !IsPasswordSettingChecked)
                {
                    IsPasswordSettingChecked = true;
                }
            }
        }
        public const string IsLockCheckedWatermarkPropertyName = "IsLockCheckedWatermark";
        bool _isLockCheckedWatermark;
        /// <summary>
        /// Lock flag for the WATERMARK key, paired with IsUnlockCheckedWatermark.
        /// </summary>
        public bool IsLockCheckedWatermark
        {

            get
            {
                return _isLockCheckedWatermark;
            }

            set
            {
                Set(IsLockCheckedWatermarkPropertyName, ref _isLockCheckedWatermark, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedWatermark == IsLockCheckedWatermark)
                {
                    IsUnlockCheckedWatermark = !IsLockCheckedWatermark;
                }
            }
        }
        public const string IsUnlockCheckedWatermarkPropertyName = "IsUnlockCheckedWatermark";
        bool _isUnlockCheckedWatermark;
        /// <summary>
        /// Unlock flag for the WATERMARK key; flips the lock flag when both would be equal.
        /// </summary>
        public bool IsUnlockCheckedWatermark
        {

            get
            {
                return _isUnlockCheckedWatermark;
            }

            set
            {
                Set(IsUnlockCheckedWatermarkPropertyName, ref _isUnlockCheckedWatermark, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedWatermark == IsUnlockCheckedWatermark)
                {
                    IsLockCheckedWatermark = !IsUnlockCheckedWatermark;
                }
            }
        }
        public const string IsLockCheckedSecWatermarkPropertyName = "IsLockCheckedSecWatermark";
        bool _isLockCheckedSecWatermark;
        /// <summary>
        /// Lock flag for the SECURITY key. IsSecWaterMarkSelectedForInstall clears this pair when
        /// no selected plugin qualifies as the security watermark.
        /// </summary>
        public bool IsLockCheckedSecWatermark
        {

            get
            {
                return _isLockCheckedSecWatermark;
            }

            set
            {
                Set(IsLockCheckedSecWatermarkPropertyName, ref _isLockCheckedSecWatermark, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsUnlockCheckedSecWatermark == IsLockCheckedSecWatermark)
                {
                    IsUnlockCheckedSecWatermark = !IsLockCheckedSecWatermark;
                }
            }
        }
        public const string IsUnlockCheckedSecWatermarkPropertyName = "IsUnlockCheckedSecWatermark";
        bool _isUnlockCheckedSecWatermark;
        /// <summary>
        /// Unlock flag for the SECURITY key, cleared together with its lock flag by
        /// ClearLockSettingOptions("SECURITY").
        /// </summary>
        public bool IsUnlockCheckedSecWatermark
        {

            get
            {
                return _isUnlockCheckedSecWatermark;
            }

            set
            {
                Set(IsUnlockCheckedSecWatermarkPropertyName, ref _isUnlockCheckedSecWatermark, value);
                PopulateToLockList();
                if (!isFromClearSettingLock && IsLockCheckedSecWatermark == IsUnlockCheckedSecWatermark)
                {
                    IsLockCheckedSecWatermark = !IsUnlockCheckedSecWatermark;
                }
            }
        }
        #endregion

        #region User Login

        /// <summary>
        /// Login and job accounting exclude each other: turning login on turns accounting off, and
        /// the accounting setter then finds isJobAccounting false and leaves login alone. Example:
        /// saved data with both true, restored by SetSelectedSettings with login first and
        /// accounting second, ends with only accounting on. IsUserLoginAndSpecificName is raised
        /// because it reads this flag.
        /// </summary>
        public const string IsUserLoginPropertyName = "IsUserLogin";
        bool isUserLogin;
        public bool IsUserLogin
        {
            get => isUserLogin;
            set
            {
                Set(IsUserLoginPropertyName, ref isUserLogin, value);
                if (isUserLogin && IsJobAccounting)
                {
                    IsJobAccounting = false;
                }
                RaisePropertyChanged(IsUserLoginAndSpecificNamePropertyName);
                UpdateTaskSettingsIfPossible();
            }
        }

        /// <summary>
        /// With the name prompt checked, UpdateTaskSettingsIfPossible sends an empty SpecificName
        /// and a null password, so a typed name is kept here but not passed on.
        /// </summary>
        public const string IsNamePromptCheckedPropertyName = "IsNamePromptChecked";
        bool isNamePromptChecked;
        public bool IsNamePromptChecked
        {
            get => isNamePromptChecked;
            set
            {
                Set(IsNamePromptCheckedPropertyName, ref isNamePromptChecked, value);
                RaisePropertyChanged(IsUserLoginAndSpecificNamePropertyName);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SpecificNamePropertyName = "SpecificName";
        string specificName = "";
        /// <summary>
        /// Starts as an empty string and goes into the snapshot only while the name prompt is
        /// unchecked.
        /// </summary>
        public string SpecificName
        {
            get => specificName;
            set
            {
                Set(SpecificNamePropertyName, ref specificName, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SpecificNamePasswordPropertyName = "SpecificNamePassword";
        SecureString specificNamePassword;
        /// <summary>
        /// Held as a SecureString; UpdateTaskSettingsIfPossible turns it into plain text with
        /// NetworkCredential when the name prompt is off, and SetSelectedSettings rebuilds it from
        /// the saved plain string the same way.
        /// </summary>
        public SecureString SpecificNamePassword
        {
            get => specificNamePassword;
            set
            {
                Set(SpecificNamePasswordPropertyName, ref specificNamePassword, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string IsUserLoginAndSpecificNamePropertyName = "IsUserLoginAndSpecificName";
        /// <summary>
        /// True only when login is on and the name prompt is off, that is when a fixed name and
        /// password are given here. It has no field, so the login and prompt setters raise its
        /// change.
        /// </summary>
        public bool IsUserLoginAndSpecificName
        {
            get
            {
                return isUserLogin && !isNamePromptChecked;
            }
        }

        #endregion

        #region Password Protect

        public const string IsPasswordProtectCheckedPropertyName = "IsPasswordProtectChecked";
        bool isPasswordProtectChecked;
        /// <summary>
        /// Gates the admin password: while this is off, ProtectSettingPasswordString reads as empty
        /// and the snapshot sends an empty password, though the typed text stays in the field.
        /// </summary>
        public bool IsPasswordProtectChecked
        {
            get => isPasswordProtectChecked;
            set
            {
                Set(IsPasswordProtectCheckedPropertyName, ref isPasswordProtectChecked, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string ProtectSettingPasswordPropertyName = "ProtectSettingPassword";
        SecureString protectSettingPassword;
        /// <summary>
        /// Each change of the SecureString is copied into ProtectSettingPasswordString, whose
        /// setter sends the snapshot. While ShouldTurnOffInitialValidationPassProtect is true the
        /// copy is skipped and the string keeps its previous value.
        /// </summary>
        public SecureString ProtectSettingPassword
        {
            get
            {
                return protectSettingPassword;
            }

            set
            {
                Set(ProtectSettingPasswordPropertyName, ref protectSettingPassword, value);
                if (!ShouldTurnOffInitialValidationPassProtect)
                {
                    ProtectSettingPasswordString = new NetworkCredential(string.Empty, ProtectSettingPassword).Password;
                }
            }
        }

        public const string ProtectSettingPasswordStringPropertyName = "ProtectSettingPasswordString";
        string protectSettingPasswordString;
        /// <summary>
        /// The getter hides the stored text while protection is off: with IsPasswordProtectChecked
        /// false it returns an empty string even if the field holds a password, and the stored
        /// value reappears when protection is turned on again.
        /// </summary>
        public string ProtectSettingPasswordString
        {
            get
            {
                if (!IsPasswordProtectChecked)
                {
                    return "";
                }
                return protectSettingPasswordString;
            }

            set
            {
                Set(ProtectSettingPasswordStringPropertyName, ref protectSettingPasswordString, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string ProtectSettingConfirmationPasswordPropertyName = "ProtectSettingConfirmationPassword";
        SecureString protectSettingConfirmationPassword;
        /// <summary>
        /// Confirmation copy of the admin password, converted the same way; its string setter does
        /// not send a snapshot, and this class only writes that string.
        /// </summary>
        public SecureString ProtectSettingConfirmationPassword
        {
            get
            {
                return protectSettingConfirmationPassword;
            }

            set
            {
                Set(ProtectSettingConfirmationPasswordPropertyName, ref protectSettingConfirmationPassword, value);
                if (!ShouldTurnOffInitialValidationPassProtect)
                {
                    ProtectSettingConfirmationPasswordString = new NetworkCredential(string.Empty, ProtectSettingConfirmationPassword).Password;
                }
            }
        }

        public const string ProtectSettingConfirmationPasswordStringPropertyName = "ProtectSettingConfirmationPasswordString";
        string protectSettingConfirmationPasswordString;
        public string ProtectSettingConfirmationPasswordString
        {
            get
            {
                return protectSettingConfirmationPasswordString;
            }

            set
            {
                Set(ProtectSettingConfirmationPasswordStringPropertyName, ref protectSettingConfirmationPasswordString, value);
            }
        }

        public const string ShouldTurnOffInitialValidationPassProtectPropertyName = "ShouldTurnOffInitialValidationPassProtect";
        bool shouldTurnOffInitialValidationPassProtect;
        /// <summary>
        /// Set by a TurnOffInitialValidationMessage whose SettingName is "PasswordProtectSetting";
        /// while true, the admin password SecureStrings are not copied into their string
        /// properties.
        /// </summary>
        public bool ShouldTurnOffInitialValidationPassProtect
        {
            get => shouldTurnOffInitialValidationPassProtect;
            set
            {
                Set(ShouldTurnOffInitialValidationPassProtectPropertyName, ref shouldTurnOffInitialValidationPassProtect, value);
            }
        }

        #endregion

        #region Job Accounting

        public const string IsJobAccountingAndSpecificIdPropertyName = "IsJobAccountingAndSpecificId";
        /// <summary>
        /// True only when job accounting is on and the account id prompt is off; the two setters it
        /// reads raise its change.
        /// </summary>
        public bool IsJobAccountingAndSpecificId
        {
            get
            {
                return isJobAccounting && !isAccountIdPromptChecked;
            }
        }

        public const string IsJobAccountingPropertyName = "IsJobAccounting";
        bool isJobAccounting;
        /// <summary>
        /// Mirror of IsUserLogin: turning accounting on turns login off, then the derived
        /// IsJobAccountingAndSpecificId is raised and the snapshot sent.
        /// </summary>
        public bool IsJobAccounting
        {
            get => isJobAccounting;
            set
            {
                Set(IsJobAccountingPropertyName, ref isJobAccounting, value);
                if (isJobAccounting && IsUserLogin)
                {
                    IsUserLogin = false;
                }
                RaisePropertyChanged(IsJobAccountingAndSpecificIdPropertyName);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string IsAccountIdPromptCheckedPropertyName = "IsAccountIdPromptChecked";
        bool isAccountIdPromptChecked;
        /// <summary>
        /// With the prompt checked, the snapshot sends an empty SpecificAccountId whatever was
        /// typed.
        /// </summary>
        public bool IsAccountIdPromptChecked
        {
            get => isAccountIdPromptChecked;
            set
            {
                Set(IsAccountIdPromptCheckedPropertyName, ref isAccountIdPromptChecked, value);
                RaisePropertyChanged(IsJobAccountingAndSpecificIdPropertyName);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SpecificAccountIdPropertyName = "SpecificAccountId";
        string specificAccountId = "";
        /// <summary>
        /// Starts empty and goes into the snapshot only while IsAccountIdPromptChecked is false.
        /// </summary>
        public string SpecificAccountId
        {
            get => specificAccountId;
            set
            {
                Set(SpecificAccountIdPropertyName, ref specificAccountId, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        #endregion

        public const string IsSecWaterMarkSelectedForInstallPropertyName = "IsSecWaterMarkSelectedForInstall";
        bool isSecWaterMarkSelectedForInstall;

        /// <summary>
        /// Set from HandleSelectedPluginsMessage. Set here uses the caller-name overload, so the
        /// raised name is the property name itself. Whenever false is assigned, even again, the
        /// SECURITY lock pair is cleared, so deselecting the qualifying plugin drops any SECURITY
        /// lock choice.
        /// </summary>
        public bool IsSecWaterMarkSelectedForInstall
        {
            get => isSecWaterMarkSelectedForInstall;
            set
            {
                Set(ref isSecWaterMarkSelectedForInstall, value);
                if (!value)
                {
                    ClearLockSettingOptions("SECURITY");
                }
            }
        }

        /// <summary>
        /// Computed by the ToLockList and ToUnlockList setters as whether any key is to be locked
        /// or unlocked. Turning it off also unchecks IsPasswordSettingChecked, so clearing the last
        /// lock choice drops the password option.
        /// </summary>
        public bool IsPasswordSettingsEnabled
        {
            get => isPasswordSettingsEnabled;
            set
            {
                Set(ref isPasswordSettingsEnabled, value);
                if (!isPasswordSettingsEnabled)
                {
                    IsPasswordSettingChecked = false;
                }
            }
        }

        /// <summary>
        /// When the password option is turned off while enabled and either JOBTAB flag is on,
        /// JOBTAB is cleared, since the JOBTAB setters turn the password on. Every assignment then
        /// rebuilds LockSettingUserConfig, whose WithPassword and password fields depend on this
        /// flag.
        /// </summary>
        public bool IsPasswordSettingChecked
        {
            get => isPasswordSettingChecked;
            set
            {
                Set(ref isPasswordSettingChecked, value);
                if (IsPasswordSettingsEnabled)
                {
                    if (!isPasswordSettingChecked && (IsLockCheckedJobTab || IsUnlockCheckedJobTab))
                    {
                        ClearLockSettingOptions("JOBTAB");
                    }
                }
                UpdateLockSettings();
            }
        }

        public const string IsPasswordSettingCheckedPropertyName = "IsPasswordSettingChecked";
        bool isPasswordSettingChecked;

        public const string IsPasswordSettingsEnabledPropertyName = "IsPasswordSettingsEnabled";
        bool isPasswordSettingsEnabled;

        #region Lock Settings

        public const string LockUnlockSettingPasswordPropertyName = "LockUnlockSettingPassword";
        SecureString lockUnlockSettingPassword;
        /// <summary>
        /// Copied to LockUnlockSettingPasswordString on each change unless a "LockSetting"
        /// TurnOffInitialValidationMessage has set shouldTurnOffInitialValidation, in which case
        /// the string keeps its old value.
        /// </summary>
        public SecureString LockUnlockSettingPassword
        {
            get
            {
                return lockUnlockSettingPassword;
            }

            set
            {

                Set(LockUnlockSettingPasswordPropertyName, ref lockUnlockSettingPassword, value);
                if (!shouldTurnOffInitialValidation)
                {
                    LockUnlockSettingPasswordString = new NetworkCredential(string.Empty, LockUnlockSettingPassword).Password;
                }
            }
        }

        public const string LockUnlockSettingPasswordStringPropertyName = "LockUnlockSettingPasswordString";
        string lockUnlockSettingPasswordString;
        /// <summary>
        /// Reads as empty while IsPasswordSettingChecked is false, so UpdateLockSettings never puts
        /// a password into LockSettingUserConfig when WithPassword is false. The setter rebuilds
        /// LockSettingUserConfig, which sends the snapshot.
        /// </summary>
        public string LockUnlockSettingPasswordString
        {
            get
            {
                if (!IsPasswordSettingChecked)
                {
                    return "";
                }
                return lockUnlockSettingPasswordString;
            }

            set
            {
                Set(LockUnlockSettingPasswordStringPropertyName, ref lockUnlockSettingPasswordString, value);
                UpdateLockSettings();
            }
        }

        public const string LockUnlockSettingConfirmationPasswordPropertyName = "LockUnlockSettingConfirmationPassword";
        SecureString lockUnlockSettingConfirmationPassword;
        /// <summary>
        /// Confirmation copy of the lock password; its string setter only stores the value and
        /// sends nothing.
        /// </summary>
        public SecureString LockUnlockSettingConfirmationPassword
        {
            get
            {
                return lockUnlockSettingConfirmationPassword;
            }

            set
            {

                Set(LockUnlockSettingConfirmationPasswordPropertyName, ref lockUnlockSettingConfirmationPassword, value);
                if (!shouldTurnOffInitialValidation)
                {
                    LockUnlockSettingConfirmationPasswordString = new NetworkCredential(string.Empty, LockUnlockSettingConfirmationPassword).Password;
                }
            }
        }

        public const string LockUnlockSettingConfirmationPasswordStringPropertyName = "LockUnlockSettingConfirmationPasswordString";
        string lockUnlockSettingConfirmationPasswordString;
        public string LockUnlockSettingConfirmationPasswordString
        {
            get
            {
                return lockUnlockSettingConfirmationPasswordString;
            }

            set
            {
                Set(LockUnlockSettingConfirmationPasswordStringPropertyName, ref lockUnlockSettingConfirmationPasswordString, value);
            }
        }

        public const string LockSettingUserConfigPropertyName = "LockSettingUserConfig";
        /// <summary>
        /// Starts with empty lists rather than null ones, matching what HandleResetViewModelMessage
        /// restores. UpdateLockSettings replaces it with a new object on every change, so Set sees
        /// a new reference and the setter sends the snapshot.
        /// </summary>
        LockSettingData lockSettingUserConfig = new LockSettingData()
        {
            SettingsToLock = new List<string>(),
            SettingsToUnlock = new List<string>(),
        };

        public LockSettingData LockSettingUserConfig
        {
            get
            {
                return lockSettingUserConfig;
            }

            set
            {
                Set(LockSettingUserConfigPropertyName, ref lockSettingUserConfig, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string ToLockListPropertyName = "ToLockList";
        List<string> toLockList = new List<string>();
        /// <summary>
        /// Replaced as a whole by PopulateToLockList and SetSelectedSettings. Its setter rebuilds
        /// LockSettingUserConfig and recomputes IsPasswordSettingsEnabled from both lists.
        /// </summary>
        public List<string> ToLockList
        {
            get
            {
                return toLockList;
            }
            set
            {

                Set(ToLockListPropertyName, ref toLockList, value);
                UpdateLockSettings();
                IsPasswordSettingsEnabled = toLockList.Any() || ToUnlockList.Any();
            }
        }

        public const string ToUnlockListPropertyName = "ToUnlockList";
        List<string> toUnlockList = new List<string>();
        /// <summary>
        /// Unlock counterpart of ToLockList, with the same rebuild and enable check in its setter.
        /// </summary>
        public List<string> ToUnlockList
        {
            get
            {
                return toUnlockList;
            }
            set
            {

                Set(ToUnlockListPropertyName, ref toUnlockList, value);
                UpdateLockSettings();
                IsPasswordSettingsEnabled = ToLockList.Any() || toUnlockList.Any();
            }
        }

        /// <summary>
        /// The new LockSettingData holds the same list objects as ToLockList and ToUnlockList
        /// rather than copies; PopulateToLockList builds fresh lists each time, so an earlier
        /// LockSettingData keeps the lists it was given. The password is read through its getter,
        /// so it is empty while the password option is off.
        /// </summary>
        private void UpdateLockSettings()
        {
            LockSettingUserConfig = new LockSettingData
            {
                SettingsToLock = ToLockList,
                SettingsToUnlock = ToUnlockList,
                WithPassword = IsPasswordSettingChecked,
                LockSettingPassword = LockUnlockSettingPasswordString
            };
        }


        /// <summary>
        /// Rebuilds both key lists from the checkbox states, in the order of lockSettingPairs. New
        /// lists are made each time so that Set sees a changed reference and raises the change.
        /// Properties that are missing or not bool are skipped.
        /// </summary>
        private void PopulateToLockList()
        {
            List<string> toLockList = new List<string>();
            foreach (KeyValuePair<string, List<string>> setting in lockSettingPairs)
            {
                // Index 0 of each pair is the lock property name.
                string propertyName = setting.Value[0];

                // Looks the property up by name on the runtime type; a property that is absent or
                // not bool leaves the key out.
                System.Reflection.PropertyInfo property = GetType().GetProperty(propertyName);
                if (property != null && property.PropertyType == typeof(bool))
                {
                    if ((bool)property.GetValue(this, null))
                    {
                        if (!toLockList.Contains(setting.Key))
                        {
                            toLockList.Add(setting.Key);
                        }
                    }
                    else
                    {
                        if (toLockList.Contains(setting.Key))
                        {
                            toLockList.Remove(setting.Key);
                        }
                    }
                }
            }

            List<string> toUnlockList = new List<string>();
            foreach (KeyValuePair<string, List<string>> setting in lockSettingPairs)
            {
                // Index 1 is the unlock property name; this second pass builds the unlock list the
                // same way.
                string propertyName = setting.Value[1];

                System.Reflection.PropertyInfo property = GetType().GetProperty(propertyName);
                if (property != null && property.PropertyType == typeof(bool))
                {
                    if ((bool)property.GetValue(this, null))
                    {
                        if (!toUnlockList.Contains(setting.Key))
                        {
                            toUnlockList.Add(setting.Key);
                        }
                    }
                    else
                    {
                        if (toUnlockList.Contains(setting.Key))
                        {
                            toUnlockList.Remove(setting.Key);
                        }
                    }
                }
            }
            // ToLockList is assigned first, so its setter rebuilds LockSettingUserConfig with the
            // new lock list and the previous unlock list; the ToUnlockList assignment right after
            // brings both up to date and sends another snapshot.
            ToLockList = toLockList;
            ToUnlockList = toUnlockList;
        }

        /// <summary>
        /// Bound with a lock key string as parameter and created once, then cached in its field.
        /// </summary>
        public RelayCommand<string> ClearLockSettingOptionsCommand
        {
            get
            {
                return clearLockSettingOptionsCommand
                  ?? (clearLockSettingOptionsCommand = new RelayCommand<string>(ClearLockSettingOptions));
            }
        }

        /// <summary>
        /// Turns both flags of one key off; an unknown key does nothing. isFromClearSettingLock is
        /// held true around each property so its setter does not flip the partner back on, and only
        /// flags that are currently true are assigned. Example for JOBTAB with lock on and unlock
        /// off: the lock flag is set false with the flip suppressed, unlock is already false and
        /// skipped, leaving both false and JOBTAB out of both lists.
        /// </summary>
        void ClearLockSettingOptions(string settingKey)
        {
            if (lockSettingPairs.TryGetValue(settingKey, out List<string> settingsToClear))
            {
                foreach (string setting in settingsToClear)
                {
                    System.Reflection.PropertyInfo property = GetType().GetProperty(setting);
                    if (property != null && property.PropertyType == typeof(bool))
                    {
                        isFromClearSettingLock = true;
                        if ((bool)property.GetValue(this, null))
                        {
                            property.SetValue(this, false);
                        }
                        isFromClearSettingLock = false;
                    }
                }
            }
        }

        public const string ShouldTurnOffInitialValidationPropertyName = "ShouldTurnOffInitialValidation";
        bool shouldTurnOffInitialValidation;


        /// <summary>
        /// Clears every key in lockSettingPairs, leaving all lock and unlock flags false.
        /// </summary>
        private void ResetLockSetting()
        {
            foreach (KeyValuePair<string, List<string>> setting in lockSettingPairs)
            {
                ClearLockSettingOptions(setting.Key);
            }
        }
        /// <summary>
        /// Set only by TurnOffInitialValidationForSetting for the "LockSetting" name; while true
        /// the lock password SecureStrings are not copied to their string properties.
        /// </summary>
        public bool ShouldTurnOffInitialValidation
        {
            get => shouldTurnOffInitialValidation;
            set
            {
                Set(ShouldTurnOffInitialValidationPropertyName, ref shouldTurnOffInitialValidation, value);
            }
        }

        private void HandleSelectedPluginsMessage(SelectedPluginsMessage message)
        {
            // A selected plugin counts when its Name equals the SECURITY_WATERMARK resource text
            // or, failing that, its first File entry contains "kmsp" in any case; File[0] is read
            // only in the second case, so such a plugin needs at least one File entry. This class
            // sends SelectedPluginsMessage itself, so its own plugin selection also arrives here.
            IsSecWaterMarkSelectedForInstall = message.SelectedPlugins.Any(x => x.Name == Resource.SECURITY_WATERMARK || x.File[0].ToLower().Contains("kmsp"));
        }

        /// <summary>
        /// Routes by SettingName: "LockSetting" sets the lock-password switch and returns,
        /// "PasswordProtectSetting" sets the admin-password switch, and any other name is ignored.
        /// </summary>
        private void TurnOffInitialValidationForSetting(TurnOffInitialValidationMessage message)
        {
            if (message.SettingName == "LockSetting")
            {
                ShouldTurnOffInitialValidation = message.ShouldTurnOffInitialValidation;
                return;
            }
            if (message.SettingName == "PasswordProtectSetting")
            {
                ShouldTurnOffInitialValidationPassProtect = message.ShouldTurnOffInitialValidation;
            }
        }

        /// <summary>
        /// True only while ClearLockSettingOptions assigns a flag, telling the lock and unlock
        /// setters not to flip the partner.
        /// </summary>
        bool isFromClearSettingLock;
        RelayCommand<string> clearLockSettingOptionsCommand;
        #endregion

        #region Silent Auto Configuration

        public const string SilentAutoConfigPropertyName = "SilentAutoConfig";
        bool silentAutoConfig;

        /// <summary>
        /// Initialised from the KACT boolean setting in PopulatePDLToggleBox. The snapshot carries
        /// it as bool.ToString text, "True" or "False", which SetSelectedSettings reads back with
        /// bool.Parse.
        /// </summary>
        public bool SilentAutoConfig
        {
            get => silentAutoConfig; set
            {
                Set(SilentAutoConfigPropertyName, ref silentAutoConfig, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        #endregion

        #region RAM Disk

        public const string RAMDiskPropertyName = "RAMDisk";
        bool ramDisk;

        /// <summary>
        /// Same round trip as SilentAutoConfig, fed from the RAM_DISK boolean setting. When RAM
        /// disk is supported, PopulateDeviceOptionList leaves the RAM disk entry out of the device
        /// options so it appears only as this toggle.
        /// </summary>
        public bool RAMDisk
        {
            get => ramDisk; set
            {
                Set(RAMDiskPropertyName, ref ramDisk, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        #endregion

        #region KNM Integration

        public const string KNMIntegrationPropertyName = "KNMIntegration";
        /// <summary>
        /// Starts disabled and is replaced as a whole by the ConfigureKNMIntegration dialog result,
        /// by SetSelectedSettings and on reset; each replacement sends a snapshot.
        /// </summary>
        KNMData knmIntegration = new KNMData()
        {
            IsEnabled = false,
        };

        public KNMData KNMIntegration
        {
            get => knmIntegration; set
            {
                Set(KNMIntegrationPropertyName, ref knmIntegration, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        #endregion

        #region PDL Mode

        public const string PDLModeListPropertyName = "PDLModeList";
        ObservableCollection<Option> pdlModeList = new ObservableCollection<Option>();
        /// <summary>
        /// Filled by PopulatePDLToggleBox with the PDL_MODE options, minus those whose Id contains
        /// "canon" or "xps"; an empty list makes IsPDLModeSupported false.
        /// </summary>
        public ObservableCollection<Option> PDLModeList
        {
            get => pdlModeList; set
            {
                Set(PDLModeListPropertyName, ref pdlModeList, value);
            }
        }

        public const string SelectedPDLModePropertyName = "SelectedPDLMode";
        string selectedPDLMode;

        /// <summary>
        /// Holds the Value of the chosen PDL option, not its Id or index.
        /// </summary>
        public string SelectedPDLMode
        {
            get => selectedPDLMode; set
            {
                Set(SelectedPDLModePropertyName, ref selectedPDLMode, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        #endregion

        #region Device Option

        private const string DeviceOptionListPropertyName = "DeviceOptionList";
        ObservableCollection<DeviceOption> deviceOptionList = new ObservableCollection<DeviceOption>();
        /// <summary>
        /// Filled by PopulateDeviceOptionList; the entries with IsSelected set form
        /// SelectedDeviceOptions, and UpdateSelectedDeviceOptions pushes changes into the snapshot.
        /// </summary>
        public ObservableCollection<DeviceOption> DeviceOptionList
        {
            get => deviceOptionList; set
            {
                Set(DeviceOptionListPropertyName, ref deviceOptionList, value);
            }
        }

        #endregion

        #region Supported

        public const string IsSilentAutoConfigPropertyNameSupported = "IsSilentAutoConfigSupported";
        bool isSilentAutoConfigSupported = true;

        /// <summary>
        /// Starts true and is set from driverSettingsService.IsSupported(KACT) in
        /// PopulatePDLToggleBox, where it also gates reading the KACT value.
        /// </summary>
        public bool IsSilentAutoConfigSupported
        {
            get => isSilentAutoConfigSupported; set
            {
                Set(IsSilentAutoConfigPropertyNameSupported, ref isSilentAutoConfigSupported, value);
            }
        }

        public const string IsRAMDiskPropertyNameSupported = "IsRAMDiskSupported";
        bool isRAMDiskSupported = true;

        /// <summary>
        /// Starts true and is set from RAM_DISK support; besides gating the RAMDisk value, it
        /// decides whether the RAM disk entry is dropped from the device options.
        /// </summary>
        public bool IsRAMDiskSupported
        {
            get => isRAMDiskSupported; set
            {
                Set(IsRAMDiskPropertyNameSupported, ref isRAMDiskSupported, value);
            }
        }

        public const string IsPDLModePropertyNameSupported = "IsPDLModeSupported";
        /// <summary>
        /// Derived from PDLModeList being non-empty; it has no field, so PopulatePDLToggleBox
        /// raises its change after filling the list.
        /// </summary>
        public bool IsPDLModeSupported
        {
            get
            {
                return PDLModeList.Count() != 0;
            }
        }


        public const string IsDeviceOptionNameSupported = "IsDeviceOptionSupported";
        /// <summary>
        /// Derived from DeviceOptionList being non-empty and raised by PopulateDeviceOptionList.
        /// </summary>
        public bool IsDeviceOptionSupported
        {
            get
            {
                return DeviceOptionList.Count != 0;
            }
        }


        public const string IsNetManagerPropertyNameSupported = "IsNetManagerSupported";
        /// <summary>
        /// True on any non-ARM system; on ARM only while IsRunner is false.
        /// HandleUpdateDriverConfigDialogMessage raises it after IsRunner changes, since the getter
        /// reads that flag.
        /// </summary>
        public bool IsNetManagerSupported
        {
            get
            {
                if (!systemUtility.IsArm)
                {
                    return true;
                }
                return !IsRunner;
            }
        }
        #endregion

        #region Commands

        RelayCommand configureKNMIntegration;
        /// <summary>
        /// Opens the KNMConfiguration view in the "MessageDialog" DialogHost, seeded from the
        /// current KNMIntegration with its plain Password turned into a SecureString. A null
        /// result, or one whose ToString is empty, keeps the current settings; any other result is
        /// cast to KNMData and replaces KNMIntegration, which sends a snapshot.
        /// </summary>
        public RelayCommand ConfigureKNMIntegration
        {
            get
            {
                return configureKNMIntegration
                  ?? (configureKNMIntegration = new RelayCommand(async () =>
                  {
                      var message = await DialogHost.Show(new KNMConfiguration()
                      {
                          DataContext = new KNMConfigurationViewModel()
                          {
                              NoNotificationPolicyConflicts = KNMIntegration.NoNotificationPolicyConflict,
                              NoPopupPolicyConflictContinue = KNMIntegration.NoPopupPolicyConflictContinue,
                              Password = new NetworkCredential("", KNMIntegration.Password).SecurePassword,
                              Port = KNMIntegration.Port,
                              Server = KNMIntegration.Server,
                              Username = KNMIntegration.Username,
                              UseWindowsAuthentication = KNMIntegration.UseWindowsAuthentication,
                          }
                      }, "MessageDialog");

                      if (message != null && !string.IsNullOrEmpty(message.ToString()))
                      {
                          KNMIntegration = (KNMData)message;
                      }


                  }));
            }
        }

        /// <summary>
        /// Returns the TrueValue or FalseValue text of the BooleanSetting with the given id. When
        /// no driver settings service exists yet, or it does not support the id, the literal
        /// "false" is returned. A supported id is expected to be present in DriverSettingsList as a
        /// BooleanSetting.
        /// </summary>
        private string GetSupportedCommandValue(SettingEnum command, bool trueValue)
        {
            if (driverSettingsService != null && driverSettingsService.IsSupported(command))
            {
                BooleanSetting supportedCommand = (BooleanSetting)DriverSettingsList.Where(x => x.Id == command).FirstOrDefault();
                return trueValue ? supportedCommand.TrueValue : supportedCommand.FalseValue;
            }
            return "false";
        }

        /// <summary>
        /// Reverse direction: true only if the text equals that setting's TrueValue. It reads
        /// driverSettingsService without a null check, so SetSelectedDevice needs to have created
        /// the service first.
        /// </summary>
        private bool GetSupportedCommandValue(SettingEnum command, string value)
        {
            if (driverSettingsService.IsSupported(command))
            {
                BooleanSetting supportedCommand = (BooleanSetting)DriverSettingsList.Where(x => x.Id == command).FirstOrDefault();
                return value == supportedCommand.TrueValue;
            }
            return false;
        }


        RelayCommand updateSelectedDeviceOptions;
        /// <summary>
        /// Run after a device option's selection changes; it only resends the snapshot, whose
        /// DeviceOptions are recomputed from IsSelected on each build.
        /// </summary>
        public RelayCommand UpdateSelectedDeviceOptions
        {
            get
            {
                return updateSelectedDeviceOptions
                  ?? (updateSelectedDeviceOptions = new RelayCommand(() =>
                  {
                      UpdateTaskSettingsIfPossible();
                  }));
            }
        }

        public const string SelectedDeviceOptionsPropertyName = "SelectedDeviceOptions";
        /// <summary>
        /// Recomputed on every read as a new list of options with IsSelected set; the DeviceOption
        /// objects are shared with DeviceOptionList, the list itself is not.
        /// </summary>
        public List<DeviceOption> SelectedDeviceOptions => DeviceOptionList.Where(x => x.IsSelected).ToList();
        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds DeviceOptionList from the DEVICE_OPTIONS list setting. The support check sits
        /// inside the loop, so IsDeviceOptionSupported is raised once per setting while supported
        /// and not at all otherwise.
        /// </summary>
        private void PopulateDeviceOptionList()
        {
            DeviceOptionList.Clear();
            ListSetting deviceOptions;
            foreach (BaseSetting setting in DriverSettingsList)
            {
                if (driverSettingsService.IsSupported(SettingEnum.DEVICE_OPTIONS))
                {
                    if (setting.Id == SettingEnum.DEVICE_OPTIONS)
                    {
                        deviceOptions = (ListSetting)setting;
                        if (deviceOptions.Options.Count != 0)
                        {
                            foreach (Option option in deviceOptions.Options)
                            {
                                // The RAM disk entry is skipped when the driver has its own
                                // RAM_DISK toggle. This reads IsRAMDiskSupported, which
                                // PopulatePDLToggleBox sets, so SetSelectedDevice calls that
                                // method first.
                                if (IsRAMDiskSupported && option.Description == Resource.RAM_DISK)
                                {
                                    continue;
                                }
                                // ID is the position in the driver's full Options list, so skipped
                                // entries leave gaps: with options A, RAM disk, B and RAM disk
                                // supported, the IDs are 0 and 2.
                                DeviceOptionList.Add(new DeviceOption
                                {
                                    ID = deviceOptions.Options.IndexOf(option),
                                    Description = option.Description,
                                    IsSelected = false,
                                    Value = option.Value,
                                });
                            }
                        }
                    }
                    RaisePropertyChanged(IsDeviceOptionNameSupported);
                }
            }
        }

        /// <summary>
        /// Sets the SilentAutoConfig and RAMDisk support flags, fills PDLModeList and reads the
        /// current PDL, KACT and RAM_DISK values from DriverSettingsList, then reports whether the
        /// Advanced page has anything to show.
        /// </summary>
        private void PopulatePDLToggleBox()
        {
            PDLModeList.Clear();
            ListSetting pdlMode;
            IsSilentAutoConfigSupported = driverSettingsService.IsSupported(SettingEnum.KACT);
            IsRAMDiskSupported = driverSettingsService.IsSupported(SettingEnum.RAM_DISK);
            foreach (BaseSetting setting in DriverSettingsList)
            {
                if (driverSettingsService.IsSupported(SettingEnum.PDL_MODE))
                {
                    if (setting.Id == SettingEnum.PDL_MODE)
                    {
                        pdlMode = (ListSetting)setting;
                        if (pdlMode.Options.Count != 0)
                        {
                            // Iterates over a copy because filtered options are removed from the
                            // setting's own Options list, which the index below then reads.
                            foreach (Option settingOption in pdlMode.Options.ToList())
                            {
                                if (settingOption.Id.ToLower().Contains("canon") || settingOption.Id.ToLower().Contains("xps"))
                                {
                                    pdlMode.Options.Remove(settingOption);
                                    continue;
                                }
                                PDLModeList.Add(settingOption);
                            }
                        }
                        // pdlMode.Value is read as an index, null meaning 0, into Options after
                        // filtering. Example: options a, xps, b with Value "1" select b, because
                        // xps has already been removed. A non-numeric Value makes int.Parse throw.
                        int optionIndexFromValue = int.Parse(pdlMode.Value ?? "0");
                        SelectedPDLMode = pdlMode.Options[optionIndexFromValue].Value;
                    }
                    RaisePropertyChanged(IsPDLModePropertyNameSupported);
                }

                if (IsSilentAutoConfigSupported && setting.Id == SettingEnum.KACT)
                {
                    SilentAutoConfig = ((BooleanSetting)setting).Value;
                }
                if (IsRAMDiskSupported && setting.Id == SettingEnum.RAM_DISK)
                {
                    RAMDisk = ((BooleanSetting)setting).Value;
                }
            }
            // Replaces the earlier Advanced message from SetSelectedDevice with the actual support
            // result.
            Featured("Advanced", IsPDLModeSupported || IsSilentAutoConfigSupported || IsRAMDiskSupported);
        }

        #endregion

        #region Print Option

        public const string PaperSourcePropertyName = "PaperSource";
        ObservableCollection<Option> paperSource = new ObservableCollection<Option>();
        /// <summary>
        /// Filled by PopulatePaperSourceAndDestination with the driver's supported, de-duplicated
        /// paper source options.
        /// </summary>
        public ObservableCollection<Option> PaperSource
        {
            get => paperSource; set
            {
                Set(PaperSourcePropertyName, ref paperSource, value);
            }
        }

        public const string PaperDestinationPropertyName = "PaperDestination";
        ObservableCollection<Option> paperDestination = new ObservableCollection<Option>();
        public ObservableCollection<Option> PaperDestination
        {
            get => paperDestination; set
            {
                Set(PaperDestinationPropertyName, ref paperDestination, value);
            }
        }

        public const string PrintSizePropertyName = "PrintSize";
        ObservableCollection<Option> printSize = new ObservableCollection<Option>();
        public ObservableCollection<Option> PrintSize
        {
            get => printSize; set
            {
                Set(PrintSizePropertyName, ref printSize, value);
            }
        }

        public const string PageSizePropertyName = "PageSize";
        ObservableCollection<Option> pageSize = new ObservableCollection<Option>();
        public ObservableCollection<Option> PageSize
        {
            get => pageSize; set
            {
                Set(PageSizePropertyName, ref pageSize, value);
            }
        }

        public const string ColorModePropertyName = "ColorMode";
        string colorMode;

        /// <summary>
        /// Holds the Description of the selected color radio button; UpdateTaskSettingsIfPossible
        /// maps it back to that button's Value.
        /// </summary>
        public string ColorMode
        {
            get => colorMode; set
            {
                Set(ColorModePropertyName, ref colorMode, value);
            }
        }

        public const string DuplexPropertyName = "Duplex";
        string duplex;

        /// <summary>
        /// Holds the Description of the selected duplex radio button, mapped back to a Value the
        /// same way.
        /// </summary>
        public string Duplex
        {
            get => duplex; set
            {
                Set(DuplexPropertyName, ref duplex, value);
            }
        }

        public const string ColorModeListPropertyName = "ColorModeList";
        ObservableCollection<RadioButtonTemplate> colorModeList = new ObservableCollection<RadioButtonTemplate>();
        /// <summary>
        /// One RadioButtonTemplate per supported COLOR_MODE option; CommandParameter holds the
        /// option Id, which ExecuteSetColorMode uses to find the button.
        /// </summary>
        public ObservableCollection<RadioButtonTemplate> ColorModeList
        {
            get => colorModeList; set
            {
                Set(ColorModeListPropertyName, ref colorModeList, value);
            }
        }

        public const string DuplexListPropertyName = "DuplexList";
        ObservableCollection<RadioButtonTemplate> duplexList = new ObservableCollection<RadioButtonTemplate>();
        public ObservableCollection<RadioButtonTemplate> DuplexList
        {
            get => duplexList; set
            {
                Set(DuplexListPropertyName, ref duplexList, value);
            }
        }

        public const string IsPaperSourceSupportedPropertyName = "IsPaperSourceSupported";
        bool isPaperSourceSupported = true;

        /// <summary>
        /// Starts true and is set from the service's PAPER_SOURCE support at the start of
        /// PopulatePaperSourceAndDestination; the other support flags below work the same way.
        /// </summary>
        public bool IsPaperSourceSupported
        {
            get => isPaperSourceSupported; set
            {
                Set(IsPaperSourceSupportedPropertyName, ref isPaperSourceSupported, value);
            }
        }


        public const string IsPaperDestinationSupportedPropertyName = "IsPaperDestinationSupported";
        bool isPaperDestinationSupported = true;

        public bool IsPaperDestinationSupported
        {
            get => isPaperDestinationSupported; set
            {
                Set(IsPaperDestinationSupportedPropertyName, ref isPaperDestinationSupported, value);
            }
        }

        public const string IsPrintSizeSupportedPropertyName = "IsPrintSizeSupported";
        bool isPrintSizeSupported = true;

        public bool IsPrintSizeSupported
        {
            get => isPrintSizeSupported; set
            {
                Set(IsPrintSizeSupportedPropertyName, ref isPrintSizeSupported, value);
            }
        }

        public const string IsPageSizeSupportedPropertyName = "IsPageSizeSupported";
        bool isPageSizeSupported = true;

        public bool IsPageSizeSupported
        {
            get => isPageSizeSupported; set
            {
                Set(IsPageSizeSupportedPropertyName, ref isPageSizeSupported, value);
            }
        }

        public const string IsColorModeSupportedPropertyName = "IsColorModeSupported";
        /// <summary>
        /// Derived from ColorModeList being non-empty and raised on each pass of the settings loop.
        /// </summary>
        public bool IsColorModeSupported
        {
            get
            {
                return ColorModeList.Count != 0;
            }
        }

        public const string IsDuplexSupportedPropertyName = "IsDuplexSupported";
        public bool IsDuplexSupported
        {
            get
            {
                return DuplexList.Count != 0;
            }
        }

        public const string SelectedPaperSourcePropertyName = "SelectedPaperSource";
        string selectedPaperSource;

        /// <summary>
        /// Holds an Option.Value from PaperSource; SetSelectedSettings restores it directly from
        /// the saved PaperSource text.
        /// </summary>
        public string SelectedPaperSource
        {
            get => selectedPaperSource; set
            {
                Set(SelectedPaperSourcePropertyName, ref selectedPaperSource, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SelectedPaperDestinationPropertyName = "SelectedPaperDestination";
        string selectedPaperDestination;

        public string SelectedPaperDestination
        {
            get => selectedPaperDestination; set
            {
                Set(SelectedPaperDestinationPropertyName, ref selectedPaperDestination, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SelectedPrintSizePropertyName = "SelectedPrintSize";
        string selectedPrintSize;

        public string SelectedPrintSize
        {
            get => selectedPrintSize; set
            {
                Set(SelectedPrintSizePropertyName, ref selectedPrintSize, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string SelectedPageSizePropertyName = "SelectedPageSize";
        string selectedPageSize;

        public string SelectedPageSize
        {
            get => selectedPageSize; set
            {
                Set(SelectedPageSizePropertyName, ref selectedPageSize, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        /// <summary>
        /// Restores a radio selection from saved text. The saved text is a button Value, as
        /// produced by ConfigRadioButtonParamIfPossible, so the button is found by Value and
        /// selected through its CommandParameter. Empty text does nothing; text that matches no
        /// button makes First throw InvalidOperationException.
        /// </summary>
        private void ConfigRadioButtonIfPossible(SettingEnum setting, string value)
        {
            if (setting == SettingEnum.COLOR_MODE && !string.IsNullOrEmpty(value))
            {
                string commandParameter = ColorModeList.First(x => x.Value == value).CommandParameter;
                ExecuteSetColorMode(commandParameter);
            }

            if (setting == SettingEnum.DUPLEX && !string.IsNullOrEmpty(value))
            {
                string commandParameter = DuplexList.First(x => x.Value == value).CommandParameter;
                ExecuteSetDuplex(commandParameter);
            }
        }

        /// <summary>
        /// Turns the selected Description back into the button's Value for the snapshot, returning
        /// an empty string when the list is empty or nothing is selected. Round trip:
        /// ExecuteSetColorMode(id) stores the button's Description in ColorMode, this sends its
        /// Value, and ConfigRadioButtonIfPossible later finds the button by that Value and
        /// reselects it by id.
        /// </summary>
        private string ConfigRadioButtonParamIfPossible(SettingEnum setting, string value)
        {
            string param = "";
            if (setting == SettingEnum.COLOR_MODE && ColorModeList.Count != 0 && !string.IsNullOrEmpty(value))
            {
                param = ColorModeList.First(x => x.Description == value).Value;
            }
            if (setting == SettingEnum.DUPLEX && DuplexList.Count != 0 && !string.IsNullOrEmpty(value))
            {
                param = DuplexList.First(x => x.Description == value).Value;
            }
            return param;
        }

        /// <summary>
        /// Rebuilds the paper source, destination, print size, page size, color mode and duplex
        /// choices from DriverSettingsList and selects each driver default. Every setter used here
        /// sends a snapshot, so one call sends many.
        /// </summary>
        private void PopulatePaperSourceAndDestination()
        {
            PaperSource.Clear();
            PaperDestination.Clear();
            ColorModeList.Clear();
            DuplexList.Clear();
            PrintSize.Clear();
            PageSize.Clear();

            ListSetting paperSource;
            ListSetting paperDestination;
            ListSetting colorMode;
            ListSetting duplexMode;
            ListSetting printSize;
            ListSetting pageSize;

            IsPaperSourceSupported = driverSettingsService.IsSupported(SettingEnum.PAPER_SOURCE);
            IsPaperDestinationSupported = driverSettingsService.IsSupported(SettingEnum.PAPER_OUTPUT);
            IsPrintSizeSupported = driverSettingsService.IsSupported(SettingEnum.PRINT_SIZE);
            IsPageSizeSupported = driverSettingsService.IsSupported(SettingEnum.PAGE_SIZE);
            foreach (BaseSetting setting in DriverSettingsList)
            {
                if (IsPaperSourceSupported && setting.Id == SettingEnum.PAPER_SOURCE)
                {
                    paperSource = (ListSetting)setting;
                    if (paperSource.Options.Count != 0)
                    {
                        foreach (Option ps in paperSource.Options)
                        {
                            // Source options are kept when supported, not yet present by Id, and
                            // their Id does not contain "large capacity tray" in any case.
                            if (ps.IsSupported && !PaperSource.Any(x => x.Id == ps.Id) && !ps.Id.ToLower().Contains("large capacity tray"))
                            {
                                PaperSource.Add(ps);
                            }
                        }
                    }
                    // A null or non-numeric Value falls back to 0; otherwise it indexes the
                    // setting's full Options list, including options left out of PaperSource.
                    // Example: Value "2" selects Options[2].Value.
                    int optionIndexFromValue = paperSource.Value == null ? 0 : int.TryParse(paperSource.Value, out _) ? int.Parse(paperSource.Value) : 0;
                    SelectedPaperSource = paperSource.Options[optionIndexFromValue].Value;
                }

                if (IsPaperDestinationSupported && setting.Id == SettingEnum.PAPER_OUTPUT)
                {
                    paperDestination = (ListSetting)setting;
                    if (paperDestination.Options.Count != 0)
                    {
                        foreach (Option pd in paperDestination.Options)
                        {
                            // Destinations are de-duplicated by Id or Description, and Ids
                            // containing "finisher tray" are left out.
                            if (pd.IsSupported && !PaperDestination.Any(x => (x.Id == pd.Id || x.Description == pd.Description)) && !pd.Id.ToLower().Contains("finisher tray"))
                            {
                                PaperDestination.Add(pd);
                            }
                        }
                    } 
                    int optionIndexFromValue = paperDestination.Value == null ? 0 : int.TryParse(paperDestination.Value, out _) ? int.Parse(paperDestination.Value) : 0;
                    SelectedPaperDestination = paperDestination.Options[optionIndexFromValue].Value;
                }

                if (IsPrintSizeSupported && setting.Id == SettingEnum.PRINT_SIZE)
                {
                    printSize = (ListSetting)setting;
                    if (printSize.Options.Count != 0)
                    {
                        foreach (Option ps in printSize.Options)
                        {
                            if (ps.IsSupported && !PrintSize.Any(x => (x.Id == ps.Id || x.Description == ps.Description)))
                            {
                                PrintSize.Add(ps);
                            }
                        }
                    }
                    int optionIndexFromValue = printSize.Value == null ? 0 : int.TryParse(printSize.Value, out _) ? int.Parse(printSize.Value) : 0;
                    // For drivers marked IsJapanese the default becomes the option with Id "A4"
                    // when one exists, overriding the driver's Value.
                    if (SelectedDriver.IsJapanese)
                    {
                        Option a4Option = printSize.Options.Where(x => x.Id == "A4").FirstOrDefault();
                        if (a4Option != null)
                        {
                            optionIndexFromValue = printSize.Options.IndexOf(a4Option);
                        }
                    }

                    SelectedPrintSize = printSize.Options[optionIndexFromValue].Value;
                }

                if (IsPageSizeSupported && setting.Id == SettingEnum.PAGE_SIZE)
                {
                    pageSize = (ListSetting)setting;
                    if (pageSize.Options.Count != 0)
                    {
                        foreach (Option ps in pageSize.Options)
                        {
                            if (ps.IsSupported && !PageSize.Any(x => (x.Id == ps.Id || x.Description == ps.Description)))
                            {
                                PageSize.Add(ps);
                            }
                        }
                    }
                    int optionIndexFromValue = pageSize.Value == null ? 0 : int.TryParse(pageSize.Value, out _) ? int.Parse(pageSize.Value) : 0;
                    // Same A4 default as print size, applied to the page size list.
                    if (SelectedDriver.IsJapanese)
                    {
                        Option a4Option = pageSize.Options.Where(x => x.Id == "A4").FirstOrDefault();
                        if (a4Option != null)
                        {
                            optionIndexFromValue = pageSize.Options.IndexOf(a4Option);
                        }
                    }

                    SelectedPageSize = pageSize.Options[optionIndexFromValue].Value;
                }

                // Color mode support is asked of the service on each pass; only supported options
                // get a radio button.
                if (driverSettingsService.IsSupported(SettingEnum.COLOR_MODE) && setting.Id == SettingEnum.COLOR_MODE)
                {
                    colorMode = (ListSetting)setting;
                    if (colorMode.Options.Count != 0)
                    {
                        foreach (Option colorModeOption in colorMode.Options)
                        {
                            if (colorModeOption.IsSupported)
                            {
                                ColorModeList.Add(new RadioButtonTemplate
                                {
                                    GroupName = "Color",
                                    IsSelected = false,
                                    Command = SetColorMode,
                                    CommandParameter = colorModeOption.Id,
                                    Description = colorModeOption.Description,
                                    ImageSource = colorModeOption.Icon,
                                    Value = colorModeOption.Value,
                                });
                                
                            }
                        }
                    }
                    int optionIndexFromValue = colorMode.Value == null ? 0 : int.TryParse(colorMode.Value, out _) ? int.Parse(colorMode.Value) : 0;
                    // The driver default is selected by Id. ExecuteSetColorMode looks that Id up
                    // among the buttons, so the default option has to be one that was marked
                    // supported.
                    ExecuteSetColorMode(colorMode.Options[optionIndexFromValue].Id);
                }
                // Raised on every pass of the loop, not only for the COLOR_MODE setting, since the
                // getter just counts ColorModeList.
                RaisePropertyChanged(IsColorModeSupportedPropertyName);

                if (driverSettingsService.IsSupported(SettingEnum.DUPLEX) && setting.Id == SettingEnum.DUPLEX)
                {
                    duplexMode = (ListSetting)setting;
                    if (duplexMode.Options.Count != 0)
                    {
                        foreach (Option duplexOption in duplexMode.Options)
                        {
                            if (duplexOption.IsSupported)
                            {
                                DuplexList.Add(new RadioButtonTemplate
                                {
                                    GroupName = DuplexPropertyName,
                                    IsSelected = false,
                                    Command = SetDuplex,
                                    CommandParameter = duplexOption.Id,
                                    Description = duplexOption.Description,
                                    ImageSource = duplexOption.Icon,
                                    Value = duplexOption.Value,
                                });
                                
                            }
                        }
                    }
                    int optionIndexFromValue = 0;
                    // When the INF enables duplex and the long-edge option is listed, it is chosen
                    // by its Description instead of the stored Value.
                    if (infReader.GetEnableDuplex(driverEntryPointLocation) && duplexMode.Options.Any(x => x.Description == Resource.FLIP_ON_LONG_EDGE))
                    {
                        optionIndexFromValue = duplexMode.Options.IndexOf(
                            duplexMode.Options.FirstOrDefault(x => (x.Description == Resource.FLIP_ON_LONG_EDGE))
                        );
                    }
                    else
                    {
                        optionIndexFromValue = duplexMode.Value == null ? 0 : int.TryParse(duplexMode.Value, out _) ? int.Parse(duplexMode.Value) : 0;
                    }
                    // Either branch yields an index into the full duplex Options list; the chosen
                    // option's Id needs a matching supported button for ExecuteSetDuplex to find
                    // it.
                    ExecuteSetDuplex(duplexMode.Options[optionIndexFromValue].Id);
                }
                RaisePropertyChanged(IsDuplexSupportedPropertyName);
            }


        }

        RelayCommand<string> setColorMode;
        public RelayCommand<string> SetColorMode
        {
            get
            {
                return setColorMode
                  ?? (setColorMode = new RelayCommand<string>(ExecuteSetColorMode));
            }
        }

        /// <summary>
        /// Clears IsSelected on every button, copies the matching button's Description into
        /// ColorMode, marks that button selected and sends the snapshot. The parameter has to equal
        /// some button's CommandParameter, or First throws.
        /// </summary>
        private void ExecuteSetColorMode(string commandParameter)
        {
            ColorModeList.ToList().ForEach(x => x.IsSelected = false);
            ColorMode = ColorModeList.First(x => (x.CommandParameter == commandParameter)).Description;
            ColorModeList.First(x => (x.CommandParameter == commandParameter)).IsSelected = true;
            UpdateTaskSettingsIfPossible();
        }

        RelayCommand<string> setDuplex;
        public RelayCommand<string> SetDuplex
        {
            get
            {
                return setDuplex
                  ?? (setDuplex = new RelayCommand<string>(ExecuteSetDuplex));
            }
        }

        /// <summary>
        /// Duplex counterpart of ExecuteSetColorMode, storing the matching button's Description in
        /// Duplex.
        /// </summary>
        private void ExecuteSetDuplex(string commandParameter)
        {
            DuplexList.ToList().ForEach(x => x.IsSelected = false);
            Duplex = DuplexList.First(x => (x.CommandParameter == commandParameter)).Description;
            DuplexList.First(x => (x.CommandParameter == commandParameter)).IsSelected = true;
            UpdateTaskSettingsIfPossible();
        }

        #endregion

        #region Custom Box Settings
        /// <summary>
        /// Derived in the SelectedJobStorageType setter: true only when the type is "CUSTOMBOX".
        /// The private print and job storage flags below are set the same way.
        /// </summary>
        public bool IsCustomBoxSelected
        {
            get => isCustomBoxSelected; set
            {
                Set(IsCustomBoxSelectedPropertyName, ref isCustomBoxSelected, value);
            }
        }
        public const string IsCustomBoxSelectedPropertyName = "IsCustomBoxSelected";
        bool isCustomBoxSelected;

        public bool IsPrivatePrintSelected
        {
            get => isPrivatePrintSelected; set
            {
                Set(IsPrivatePrintSelectedPropertyName, ref isPrivatePrintSelected, value);
            }
        }
        public const string IsPrivatePrintSelectedPropertyName = "IsPrivatePrintSelected";
        bool isPrivatePrintSelected;

        public bool IsJobStorageSelected
        {
            get => isJobStorageSelected; set
            {
                Set(IsJobStorageSelectedPropertyName, ref isJobStorageSelected, value);
            }
        }
        public const string IsJobStorageSelectedPropertyName = "IsJobStorageSelected";
        bool isJobStorageSelected;

        /// <summary>
        /// True only while job storage is enabled and a private print password is chosen;
        /// recomputed by both of those setters.
        /// </summary>
        public bool IsPrivPrintPBoxEnabled
        {
            get => isPrivPrintPBoxEnabled; set
            {
                Set(IsPrivPrintPBoxEnabledPropertyName, ref isPrivPrintPBoxEnabled, value);
            }
        }
        public const string IsPrivPrintPBoxEnabledPropertyName = "IsPrivPrintPBoxEnabled";
        bool isPrivPrintPBoxEnabled;

        /// <summary>
        /// True only while job storage is enabled and a job storage password is chosen.
        /// </summary>
        public bool IsJobStoragePBoxEnabled
        {
            get => isJobStoragePBoxEnabled; set
            {
                Set(IsJobStoragePBoxEnabledPropertyName, ref isJobStoragePBoxEnabled, value);
            }
        }
        public const string IsJobStoragePBoxEnabledPropertyName = "IsJobStoragePBoxEnabled";
        bool isJobStoragePBoxEnabled;

        /// <summary>
        /// Fixed job types shown in JobStorageTypeOptionList. PopulateJobStorageTypeOption adds
        /// these same instances after each clear and takes the first entry's Value as the default
        /// selection.
        /// </summary>
        List<JobTabOption> jobTypeOptionCollection = new List<JobTabOption>()
            {
                new JobTabOption
                {
                    Id = "Proof and Hold",
                },
                new JobTabOption
                {
                    Id = "Private Print",
                },
                new JobTabOption
                {
                    Id = "Custom Box",
                },
                new JobTabOption
                {
                    Id = "Quick Copy",
                },
                new JobTabOption
                {
                    Id = "Job Storage",
                },
            };

        public const string JobStorageTypeOptionListPropertyName = "JobStorageTypeOptionList";
        ObservableCollection<JobTabOption> jobStorageTypeOptionList = new ObservableCollection<JobTabOption>();
        public ObservableCollection<JobTabOption> JobStorageTypeOptionList
        {
            get => jobStorageTypeOptionList; set
            {
                Set(JobStorageTypeOptionListPropertyName, ref jobStorageTypeOptionList, value);
            }
        }

        /// <summary>
        /// Recomputes both password-box flags, since they also depend on this switch. Turning
        /// storage off resets the type list to its first entry and clears the password and
        /// box-number choices; every path ends by rebuilding JobStorageUserConfig, which sends a
        /// snapshot.
        /// </summary>
        public bool IsJobStorageEnabled
        {
            get => isJobStorageEnabled; set
            {
                Set(IsJobStorageEnabledPropertyName, ref isJobStorageEnabled, value);
                IsPrivPrintPBoxEnabled = IsPrivPrintSpecifyPasswordSelected && IsJobStorageEnabled;
                IsJobStoragePBoxEnabled = IsJobStorageSpecifyPasswordSelected && IsJobStorageEnabled;
                if (!IsJobStorageEnabled)
                {
                    PopulateJobStorageTypeOption();
                    ClearCustomBoxConfiguration();
                }
                UpdateJobStorageUserConfig();
            }
        }
        public const string IsJobStorageEnabledPropertyName = "IsJobStorageEnabled";
        bool isJobStorageEnabled;

        public string SelectedJobStorageType
        {
            get => selectedJobStorageType; set
            {
                Set(SelectedJobStorageTypePropertyName, ref selectedJobStorageType, value);
                // Only these three type strings set a flag; any other value leaves all three
                // false.
                IsCustomBoxSelected = SelectedJobStorageType == "CUSTOMBOX";
                IsPrivatePrintSelected = SelectedJobStorageType == "PRIVATEPRINT";
                IsJobStorageSelected = SelectedJobStorageType == "JOBSTORAGE";
                UpdateJobStorageUserConfig();
            }
        }
        public const string SelectedJobStorageTypePropertyName = "SelectedJobStorageType";
        string selectedJobStorageType = "";

        public bool IsPrivPrintSpecifyPasswordSelected
        {
            get => isPrivPrintSpecifyPasswordSelected; set
            {
                Set(IsPrivPrintSpecifyPasswordSelectedPropertyName, ref isPrivPrintSpecifyPasswordSelected, value);
                IsPrivPrintPBoxEnabled = IsPrivPrintSpecifyPasswordSelected && IsJobStorageEnabled;
                UpdateJobStorageUserConfig();
            }
        }
        public const string IsPrivPrintSpecifyPasswordSelectedPropertyName = "IsPrivPrintSpecifyPasswordSelected";
        bool isPrivPrintSpecifyPasswordSelected;

        /// <summary>
        /// Converted to plain text by UpdateJobStorageUserConfig only when the type is
        /// "PRIVATEPRINT" and IsPrivPrintSpecifyPasswordSelected is true.
        /// </summary>
        public SecureString PrivPrintSpecificPassword
        {
            get => privPrintSpecificPassword; set
            {
                Set(PrivPrintSpecificPasswordPropertyName, ref privPrintSpecificPassword, value);
                UpdateJobStorageUserConfig();
            }
        }
        public const string PrivPrintSpecificPasswordPropertyName = "PrivPrintSpecificPassword";
        SecureString privPrintSpecificPassword;

        public bool IsJobStorageSpecifyPasswordSelected
        {
            get => isJobStorageSpecifyPasswordSelected; set
            {
                Set(IsJobStorageSpecifyPasswordSelectedPropertyName, ref isJobStorageSpecifyPasswordSelected, value);
                IsJobStoragePBoxEnabled = IsJobStorageSpecifyPasswordSelected && IsJobStorageEnabled;
                UpdateJobStorageUserConfig();
            }
        }
        public const string IsJobStorageSpecifyPasswordSelectedPropertyName = "IsJobStorageSpecifyPasswordSelected";
        bool isJobStorageSpecifyPasswordSelected;

        /// <summary>
        /// Converted to plain text only when the type is "JOBSTORAGE" and
        /// IsJobStorageSpecifyPasswordSelected is true.
        /// </summary>
        public SecureString JobStorageSpecificPassword
        {
            get => jobStorageSpecificPassword; set
            {
                Set(JobStorageSpecificPasswordPropertyName, ref jobStorageSpecificPassword, value);
                UpdateJobStorageUserConfig();
            }
        }
        public const string JobStorageSpecificPasswordPropertyName = "JobStorageSpecificPassword";
        SecureString jobStorageSpecificPassword;

        public bool IsSpecifyBoxNumberSelected
        {
            get => isSpecifyBoxNumberSelected; set
            {
                Set(IsSpecifyBoxNumberSelectedPropertyName, ref isSpecifyBoxNumberSelected, value);
                UpdateJobStorageUserConfig();
            }
        }
        public const string IsSpecifyBoxNumberSelectedPropertyName = "IsSpecifyBoxNumberSelected";
        bool isSpecifyBoxNumberSelected;

        /// <summary>
        /// Passed on only for the "CUSTOMBOX" type with IsSpecifyBoxNumberSelected true; otherwise
        /// the config carries an empty box number.
        /// </summary>
        public string SpecificBoxNumber
        {
            get => specificBoxNumber; set
            {
                Set(SpecificBoxNumberPropertyName, ref specificBoxNumber, value);
                UpdateJobStorageUserConfig();
            }
        }
        public const string SpecificBoxNumberPropertyName = "SpecificBoxNumber";
        string specificBoxNumber;

        /// <summary>
        /// Plain string, unlike the other passwords here; filled from the custom box dialog and
        /// passed on under the same condition as the box number.
        /// </summary>
        public string SpecificBoxPassword
        {
            get => specificBoxPassword; set
            {
                Set(SpecificBoxPasswordPropertyName, ref specificBoxPassword, value);
                UpdateJobStorageUserConfig();
            }
        }
        public const string SpecificBoxPasswordPropertyName = "SpecificBoxPassword";
        string  specificBoxPassword;

        /// <summary>
        /// Replaced on every job storage change by UpdateJobStorageUserConfig and on restore by
        /// SetSelectedSettings; each replacement sends a snapshot.
        /// </summary>
        public JobStorageData JobStorageUserConfig
        {
            get => jobStorageUserConfig; set
            {
                Set(JobStorageUserConfigPropertyName, ref jobStorageUserConfig, value);
                UpdateTaskSettingsIfPossible();
            }
        }
        public const string JobStorageUserConfigPropertyName = "JobStorageUserConfig";
        JobStorageData jobStorageUserConfig = new JobStorageData
        {
            IsJobEnabled = false
        };

        /// <summary>
        /// Builds the job storage part of the snapshot; only the branch for the current type fills
        /// password or box fields. Example: storage enabled, type "PRIVATEPRINT", password option
        /// on gives JobType "PRIVATEPRINT", IsSpecifyPassword true and the SecureString as plain
        /// text, with box fields empty. With storage disabled JobType is "PROOFHOLD" whatever type
        /// is selected, and IsSpecifyBoxNumber is true only for the custom box type.
        /// </summary>
        private void UpdateJobStorageUserConfig()
        {
            bool isCustomPassword = false;
            string customPassword = "";
            string boxNumber = "";
            string boxPassword = "";
            switch (SelectedJobStorageType)
            {
                case "PRIVATEPRINT":
                    isCustomPassword = IsPrivPrintSpecifyPasswordSelected;
                    customPassword = IsPrivPrintSpecifyPasswordSelected ? new NetworkCredential(string.Empty, PrivPrintSpecificPassword).Password : "";
                    break;
                case "JOBSTORAGE":
                    isCustomPassword = IsJobStorageSpecifyPasswordSelected;
                    customPassword = IsJobStorageSpecifyPasswordSelected ? new NetworkCredential(string.Empty, JobStorageSpecificPassword).Password : "";
                    break;
                case "CUSTOMBOX":
                    boxNumber = IsSpecifyBoxNumberSelected ? SpecificBoxNumber : "";
                    boxPassword = IsSpecifyBoxNumberSelected ? SpecificBoxPassword : "";
                    break;
            }
            JobStorageUserConfig = new JobStorageData()
            {
                IsJobEnabled = IsJobStorageEnabled,
                JobType = IsJobStorageEnabled ? SelectedJobStorageType : "PROOFHOLD",
                IsSpecifyPassword = isCustomPassword,
                SpecificPassword = customPassword,
                IsSpecifyBoxNumber = IsCustomBoxSelected ? IsSpecifyBoxNumberSelected : false,
                BoxSpecificNumber = boxNumber,
                BoxSpecificPassword = boxPassword,
            };
        }

        /// <summary>
        /// Resets the type list to the fixed collection and selects its first Value; the collection
        /// holds five entries, so FirstOrDefault does not yield null here.
        /// </summary>
        private void PopulateJobStorageTypeOption()
        {
            JobStorageTypeOptionList.Clear();
            PopulateJobStorageTypeOptionFromCollection();
            SelectedJobStorageType = JobStorageTypeOptionList.FirstOrDefault().Value;
        }
        private void PopulateJobStorageTypeOptionFromCollection()
        {
            foreach (JobTabOption jobOption in jobTypeOptionCollection)
            {
                JobStorageTypeOptionList.Add(jobOption);
            }
        }

        /// <summary>
        /// Each assignment runs its setter, so the job storage config is rebuilt four times and the
        /// password-box flags are recomputed along the way.
        /// </summary>
        private void ClearCustomBoxConfiguration()
        {
            IsPrivPrintSpecifyPasswordSelected = false;
            IsJobStorageSpecifyPasswordSelected = false;
            SpecificBoxNumber = "";
            IsSpecifyBoxNumberSelected = false;
        }
        #endregion

        #region commands
        RelayCommand configureCustomBoxSettings;
        /// <summary>
        /// Opens the CustomBoxConfiguration view in the "MessageDialog" host, seeded with the
        /// current box number and choice. A non-empty result is cast to JobStorageData and its box
        /// choice, number and password are copied back; each assignment rebuilds
        /// JobStorageUserConfig.
        /// </summary>
        public RelayCommand ConfigureCustomBoxSettings
        {
            get
            {
                return configureCustomBoxSettings
                  ?? (configureCustomBoxSettings = new RelayCommand(async () =>
                  {
                      var message = await DialogHost.Show(new CustomBoxConfiguration()
                      {
                          DataContext = new CustomBoxConfigurationViewModel()
                          {
                              SpecificBoxNumber = SpecificBoxNumber,
                              IsSpecifyBoxNumberSelected = IsSpecifyBoxNumberSelected,
                          }
                      }, "MessageDialog");

                      if (message != null && !string.IsNullOrEmpty(message.ToString()))
                      {
                          JobStorageData jobStorage = (JobStorageData)message;
                          IsSpecifyBoxNumberSelected = jobStorage.IsSpecifyBoxNumber;
                          SpecificBoxNumber = jobStorage.BoxSpecificNumber;
                          SpecificBoxPassword = jobStorage.BoxSpecificPassword;
                      }


                  }));
            }
        }
        #endregion

        #region Multi-up/N-up

        public const string IsMultiplePagesPerSheetPropertyName = "IsMultiplePagesPerSheet";
        bool isMultiplePagesPerSheet;

        /// <summary>
        /// Turning the option off restores the default count and layout and turns borders off
        /// before the info is rebuilt, so re-enabling starts from the defaults.
        /// </summary>
        public bool IsMultiplePagesPerSheet
        {
            get => isMultiplePagesPerSheet; set
            {
                Set(IsMultiplePagesPerSheetPropertyName, ref isMultiplePagesPerSheet, value);
                if (!IsMultiplePagesPerSheet)
                {
                    ResetMultiPagesPerSheetSetting();
                }
                UpdateMultiPagesPerSheetSettings();
            }
        }        

        public const string SelectedPagesPerSheetPropertyName = "SelectedPagesPerSheet";
        string selectedPagesPerSheet;

        /// <summary>
        /// A new count may need a different layout list, so PopulateLayoutModeOption runs before
        /// the info is rebuilt.
        /// </summary>
        public string SelectedPagesPerSheet
        {
            get => selectedPagesPerSheet; set
            {
                Set(SelectedPagesPerSheetPropertyName, ref selectedPagesPerSheet, value);
                PopulateLayoutModeOption();
                UpdateMultiPagesPerSheetSettings();
            }
        }

        public const string SelectedLayoutModePropertyName = "SelectedLayoutMode";
        string selectedLayoutMode;

        public string SelectedLayoutMode
        {
            get => selectedLayoutMode; set
            {
                Set(SelectedLayoutModePropertyName, ref selectedLayoutMode, value);
                UpdateMultiPagesPerSheetSettings();
            }
        }

        public const string IsPrintBordersPropertyName = "IsPrintBorders";
        bool isPrintBorders;

        public bool IsPrintBorders
        {
            get => isPrintBorders; set 
            {
                Set(IsPrintBordersPropertyName, ref isPrintBorders, value);
                UpdateMultiPagesPerSheetSettings();
            }
        }

        public const string PagesPerSheetOptionListPropertyName = "PagesPerSheetOptionList";
        ObservableCollection<LayoutTabOption> pagesPerSheetOptionList = new ObservableCollection<LayoutTabOption>();
        public ObservableCollection<LayoutTabOption> PagesPerSheetOptionList
        {
            get => pagesPerSheetOptionList; set
            {
                Set(PagesPerSheetOptionListPropertyName, ref pagesPerSheetOptionList, value);
            }
        }

        public const string LayoutModeOptionListPropertyName = "LayoutModeOptionList";
        ObservableCollection<LayoutTabOption> layoutModeOptionList = new ObservableCollection<LayoutTabOption>();
        public ObservableCollection<LayoutTabOption> LayoutModeOptionList
        {
            get => layoutModeOptionList; set
            {
                Set(LayoutModeOptionListPropertyName, ref layoutModeOptionList, value);
            }
        }

        /// <summary>
        /// Page counts offered per sheet; ResetMultiPagesPerSheetSetting selects the first entry's
        /// Value by default.
        /// </summary>
        List<LayoutTabOption> pagesPerSheetOptionCollection = new List<LayoutTabOption>()
            {
                new LayoutTabOption
                {
                    Id = "2",
                },
                new LayoutTabOption
                {
                    Id = "4",
                },
                new LayoutTabOption
                {
                    Id = "6",
                },
                new LayoutTabOption
                {
                    Id = "8",
                },
                new LayoutTabOption
                {
                    Id = "9",
                },
                new LayoutTabOption
                {
                    Id = "12",
                },
                new LayoutTabOption
                {
                    Id = "16",
                },
                new LayoutTabOption
                {
                    Id = "25",
                },
            };
        /// <summary>
        /// Layout choices used when SelectedPagesPerSheet is "2".
        /// </summary>
        List<LayoutTabOption> option2Pages = new List<LayoutTabOption>()
            {
                new LayoutTabOption
                {
                    Id = "Auto",
                },
                new LayoutTabOption
                {
                    Id = "Left to right",
                },
                new LayoutTabOption
                {
                    Id = "Right to left",
                }
            };
        /// <summary>
        /// Layout choices for every other count. PopulateLayoutModeOption uses its second entry to
        /// tell whether this list is already loaded.
        /// </summary>
        List<LayoutTabOption> option3Pages = new List<LayoutTabOption>()
            {
                new LayoutTabOption
                {
                    Id = "Auto",
                },
                new LayoutTabOption
                {
                    Id = "Top to bottom to the right",
                },
                new LayoutTabOption
                {
                    Id = "Top to bottom to the left",
                },
                new LayoutTabOption
                {
                    Id = "Bottom to top to the right",
                },
                new LayoutTabOption
                {
                    Id = "Bottom to top to the left",
                },
                new LayoutTabOption
                {
                    Id = "Left to right to the bottom",
                },
                new LayoutTabOption
                {
                    Id = "Left to right to the top",
                },
                new LayoutTabOption
                {
                    Id = "Right to left to the bottom",
                },
                new LayoutTabOption
                {
                    Id = "Right to left to the top",
                },
            };

        public const string MultiPagesPerSheetUserConfigPropertyName = "MultiPagesPerSheetUserConfig";
        /// <summary>
        /// Starts disabled and is replaced by UpdateMultiPagesPerSheetSettings on every change; its
        /// setter sends the snapshot.
        /// </summary>
        MultiPagesPerSheetInfo multiPagesPerSheetUserConfig = new MultiPagesPerSheetInfo
        {
            MultiplePagesPerSheetEnabled = false
        };

        public MultiPagesPerSheetInfo MultiPagesPerSheetUserConfig
        {
            get => multiPagesPerSheetUserConfig; set
            {
                Set(MultiPagesPerSheetUserConfigPropertyName, ref multiPagesPerSheetUserConfig, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        /// <summary>
        /// Restores defaults: borders off, counts reloaded, first count selected (its setter
        /// already loads the matching layouts) and PopulateLayoutModeOption run once more. Clearing
        /// LayoutModeOptionList first means the option3Pages check cannot find an old entry, so the
        /// layouts are always reloaded.
        /// </summary>
        private void ResetMultiPagesPerSheetSetting()
        {
            PagesPerSheetOptionList.Clear();
            LayoutModeOptionList.Clear();
            IsPrintBorders = false;
            PopulatePagesPerSheetOption();
            SelectedPagesPerSheet = PagesPerSheetOptionList.FirstOrDefault().Value;
            PopulateLayoutModeOption();
        }

        private void PopulatePagesPerSheetOption()
        {
            foreach(LayoutTabOption option in pagesPerSheetOptionCollection)
            {
                PagesPerSheetOptionList.Add(option);
            }
        }

        /// <summary>
        /// Picks the layout list for the current count: option2Pages for "2", option3Pages for any
        /// other count unless it is already loaded. Example: moving from "4" to "6" finds
        /// option3Pages present and changes nothing, so the chosen layout survives; moving from "4"
        /// to "2", or back, reloads the list and selects its first entry.
        /// </summary>
        private void PopulateLayoutModeOption()
        {
            List<LayoutTabOption> optionListToPopulateLayoutMode = null;
            if (SelectedPagesPerSheet == "2") //2 pages per sheet only has 3 Layout Mode options
            {
                optionListToPopulateLayoutMode = option2Pages;
            }
            else if (!LayoutModeOptionList.Contains(option3Pages[1])) 
            {
                optionListToPopulateLayoutMode = option3Pages;
            }
            if (optionListToPopulateLayoutMode != null)
            {
                LayoutModeOptionList.Clear();
                // Setting null first means the next assignment differs from the current value, so
                // Set raises the change even when both lists start with an entry of the same
                // Value.
                SelectedLayoutMode = null;
                foreach (LayoutTabOption option in optionListToPopulateLayoutMode)
                {
                    LayoutModeOptionList.Add(option);
                }
                SelectedLayoutMode = LayoutModeOptionList.FirstOrDefault().Value;
            }
        }

        /// <summary>
        /// Builds a new MultiPagesPerSheetInfo from the current choices; its setter sends a
        /// snapshot each time.
        /// </summary>
        private void UpdateMultiPagesPerSheetSettings()
        {
            MultiPagesPerSheetUserConfig = new MultiPagesPerSheetInfo()
            {
                MultiplePagesPerSheetEnabled = IsMultiplePagesPerSheet,
                PagesPerSheet = SelectedPagesPerSheet,
                LayoutMode = SelectedLayoutMode,
                IsPrintBorders = IsPrintBorders,
            };
        }

        #endregion

        #region Plugins

        private const string PluginListPropertyName = "PluginList";
        ObservableCollection<Plugin> pluginList = new ObservableCollection<Plugin>();
        public ObservableCollection<Plugin> PluginList
        {
            get => pluginList;
            set
            {
                Set(PluginListPropertyName, ref pluginList, value);
            }
        }

        private const string SelectedPluginsPropertyName = "SelectedPlugins";
        /// <summary>
        /// Recomputed on every read as a new list of checked plugins.
        /// </summary>
        List<Plugin> SelectedPlugins => PluginList.Where(x => x.IsChecked).ToList();

        public const string IsPluginsRetrievingPropertyName = "IsPluginsRetrieving";
        bool isPluginsRetrieving;

        public bool IsPluginsRetrieving
        {
            get => isPluginsRetrieving;
            set
            {
                Set(IsPluginsRetrievingPropertyName, ref isPluginsRetrieving, value);
            }
        }

        /// <summary>
        /// Clears the list and fills it on a background task. IsPluginsRetrieving stays true for
        /// that whole time, and SetSelectedSettings waits for it to fall before restoring saved
        /// plugin choices.
        /// </summary>
        private async void PopulatePluginList()
        {
            IsPluginsRetrieving = true;
            PluginList.Clear();
            await Task.Run(collectPlugins);
            IsPluginsRetrieving = false;
        }

        private void collectPlugins()
        {
            try
            {
                // Runs on a pool thread, so each add is marshalled to the UI thread with
                // Dispatcher.Invoke; duplicates by Plugin equality are skipped.
                foreach (Plugin plugin in pluginsService.RetrievePlugins(SelectedDriver, SelectedPrinter, IsRunner))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!PluginList.Contains(plugin))
                        {
                            PluginList.Add(plugin);
                        }
                    });
                }
            }
            catch (DirectoryNotFoundException)
            {
                // An absent plugin directory is treated as a driver without plugins and leaves the
                // list empty.
                Log.Information("Selected driver does not support Plugins");
            }
            // The Plugins page is shown only when plugins were found and the driver name does not
            // contain "GX".
            Featured("Plugins", PluginList.Count != 0 && !SelectedDriver.Name.Contains("GX"));
        }

        RelayCommand collectSelectedPluginsCommand;
        /// <summary>
        /// Sends the current plugin selection, which HandleSelectedPluginsMessage in this class
        /// also receives to update the security watermark flag, then sends a snapshot.
        /// </summary>
        public RelayCommand CollectSelectedPluginsCommand
        {
            get
            {
                return collectSelectedPluginsCommand
                  ?? (collectSelectedPluginsCommand = new RelayCommand(() =>
                  {
                      RaisePropertyChanged(SelectedPluginsPropertyName);
                      SendSelectedPluginsMessage(SelectedPlugins);
                      UpdateTaskSettingsIfPossible();
                  }));
            }
        }

        private void SendSelectedPluginsMessage(List<Plugin> plugins)
        {
            MessengerInstance.Send<SelectedPluginsMessage>(new SelectedPluginsMessage(plugins));
        }
        #endregion

        /// <summary>
        /// Stored from SelectedDriverActionMessage; this class does not read it elsewhere.
        /// </summary>
        public DriverAction SelectedAction
        {
            get => selectedAction;
            set
            {
                Set(SelectedActionPropertyName, ref selectedAction, value);
            }
        }

        public const string SelectedActionPropertyName = "SelectedAction";

        DriverAction selectedAction;

        #region Port Manager


        public const string PreviousPrinterNamePropertyName = "PreviousPrinterName";
        string previousPrinterName;

        /// <summary>
        /// Restored from saved settings and passed through in every snapshot.
        /// </summary>
        public string PreviousPrinterName
        {
            get
            {
                return previousPrinterName;
            }

            set
            {
                Set(PreviousPrinterNamePropertyName, ref previousPrinterName, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string PrinterNamePropertyName = "PrinterName";
        string printerName;

        /// <summary>
        /// Set by PopulatePortName to the model name read through the INF reader and used by
        /// collectProfiles, so it is set before profiles are collected.
        /// </summary>
        public string PrinterName
        {
            get
            {
                return printerName;
            }

            set
            {
                Set(PrinterNamePropertyName, ref printerName, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string PortNamePropertyName = "PortName";
        string portName;

        public string PortName
        {
            get
            {
                return portName;
            }

            set
            {
                Set(PortNamePropertyName, ref portName, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string ShareNamePropertyName = "ShareName";
        string shareName;

        public string ShareName
        {
            get
            {
                return shareName;
            }

            set
            {
                Set(ShareNamePropertyName, ref shareName, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string IsPublishActiveDirectoryName = "IsPublishActiveDirectory";
        bool isPublishActiveDirectory;

        public bool IsPublishActiveDirectory
        {
            get
            {
                return isPublishActiveDirectory;
            }
            set
            {
                Set(IsPublishActiveDirectoryName, ref isPublishActiveDirectory, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string IsPrinterDefaultPropertyName = "IsPrinterDefault";
        bool isPrinterDefault;

        public bool IsPrinterDefault
        {
            get
            {
                return isPrinterDefault;
            }
            set
            {
                Set(IsPrinterDefaultPropertyName, ref isPrinterDefault, value);
                UpdateTaskSettingsIfPossible();
            }
        }

        public const string IsPrinterSharedPropertyName = "IsPrinterShared";
        bool isPrinterShared;

        public bool IsPrinterShared
        {
            get
            {
                return isPrinterShared;
            }
            // The snapshot is sent before ShareName changes; the ShareName setter then sends
            // another one carrying the new name, which equals PrinterName while shared and is
            // empty otherwise.
            set
            {
                Set(IsPrinterSharedPropertyName, ref isPrinterShared, value);
                UpdateTaskSettingsIfPossible();
                ShareName = isPrinterShared ? PrinterName : "";
            }
        }

        public const string InstalledPortListPropertyName = "InstalledPortList";
        ObservableCollection<PortInfo> installedPortList = new ObservableCollection<PortInfo>();
        /// <summary>
        /// Filled from portManagerService by PopulateInstallPortInfoList, which clears it first.
        /// </summary>
        public ObservableCollection<PortInfo> InstalledPortList
        {
            get
            {
                return installedPortList;
            }

            set
            {
                Set(InstalledPortListPropertyName, ref installedPortList, value);
            }
        }

        public const string SelectedPortPropertyName = "SelectedPort";
        PortInfo selectedPort;

        /// <summary>
        /// May be null when no port is installed or a saved port is not found; the snapshot then
        /// sends an empty PrinterAddress, while the SelectedTaskSettings getter needs it non-null.
        /// </summary>
        public PortInfo SelectedPort
        {
            get
            {
                return selectedPort;
            }
            set
            {
                Set(SelectedPortPropertyName, ref selectedPort, value);
                UpdateTaskSettingsIfPossible();
            }
        }


        /// <summary>
        /// Runs only for a printer with a non-empty name. It blocks on the INF reader's task
        /// through Result, reloads the installed ports and selects the first, or null when there is
        /// none.
        /// </summary>
        private void PopulatePortName(Driver driver, Printer printer)
        {
            if (!string.IsNullOrEmpty(printer.Name))
            {
                PrinterName = infReader.GetFullModelNameViaPNF(printer, driverEntryPointLocation).Result;
                PopulateInstallPortInfoList();
                SelectedPort = InstalledPortList.FirstOrDefault();
            }
        }

        private void PopulateInstallPortInfoList()
        {
            InstalledPortList.Clear();
            foreach (var item in portManagerService.GetInstalledPorts())
            {
                InstalledPortList.Add(item);
            }
        }

        RelayCommand addPortConfiguration;
        public RelayCommand AddPortConfiguration
        {
            get
            {
                return addPortConfiguration
                  ?? (addPortConfiguration = new RelayCommand(async () =>
                  {
                      // Opens the add-port view with a new PortManagerService. A non-empty result
                      // is cast to PortInfo; when the resulting Name is non-null the port list is
                      // reloaded and the port matching both Name and PortName is selected,
                      // otherwise SelectedPort is left as it was.
                      var message = await DialogHost.Show(new AddPortConfiguration()
                      {
                          DataContext = new AddPortConfigurationViewModel(new PortManagerService())
                          {
                              ProtocolConfig = true,
                          },
                      }, "MessageDialog");


                      PortInfo newAddedPortInfo = new PortInfo();
                      if (message != null && !string.IsNullOrEmpty(message.ToString()))
                      {
                          newAddedPortInfo = (PortInfo)message;
                      }

                      if (newAddedPortInfo.Name != null)
                      {
                          PopulateInstallPortInfoList();
                          SelectedPort = InstalledPortList.FirstOrDefault(x => x.Name == newAddedPortInfo.Name && x.PortName == newAddedPortInfo.PortName);
                      }

                  }));
            }
        }
        #endregion

        #region User Configuration Dialog

        private const string StringHeaderPropertyName = "StringHeader";

        /// <summary>
        /// Text depends on whether any profile is listed; it has no field, so profile collection
        /// and import raise its change.
        /// </summary>
        public string StringHeader
        {
            get
            {
                if (ProfileList.Count() > 0)
                {
                    return Resource.SELECT_PROFILES_TO_ENABLE;
                }
                else
                {
                    return Resource.IMPORT_PROFILE;
                }
            }
        }

        private const string ProfileListPropertyName = "ProfileList";
        ObservableCollection<Profile> profileList = new ObservableCollection<Profile>();
        public ObservableCollection<Profile> ProfileList
        {
            get => profileList;
            set
            {
                Set(ProfileListPropertyName, ref profileList, value);
            }
        }

        private const string SelectedProfilesPropertyName = "SelectedProfiles";
        /// <summary>
        /// Recomputed on every read as a new list of checked profiles.
        /// </summary>
        List<Profile> SelectedProfiles => ProfileList.Where(x => x.IsChecked).ToList();

        public const string IsProfilesRetrievingPropertyName = "IsProfilesRetrieving";
        bool isProfilesRetrieving;

        public bool IsProfilesRetrieving
        {
            get => isProfilesRetrieving;
            set
            {
                Set(IsProfilesRetrievingPropertyName, ref isProfilesRetrieving, value);
            }
        }

        /// <summary>
        /// Same background pattern as PopulatePluginList, raising StringHeader once the list is
        /// filled.
        /// </summary>
        private async void PopulateProfileList()
        {
            IsProfilesRetrieving = true;
            ProfileList.Clear();
            await Task.Run(collectProfiles);
            RaisePropertyChanged(StringHeaderPropertyName);
            IsProfilesRetrieving = false;

        }

        private void collectProfiles()
        {
            try
            {
                // Lists profiles for the selected driver and the model name in PrinterName, adding
                // each on the UI thread and skipping equal ones.
                foreach (Profile profile in profilesService.ListProfiles(SelectedDriver, PrinterName))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!ProfileList.Contains(profile))
                        {
                            ProfileList.Add(profile);
                        }
                    });
                }
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // An absent profile directory leaves the list empty instead of failing.
                Log.Information("Selected driver does not support Profiles");
            }
        }

        RelayCommand collectSelectedProfilesCommand;
        /// <summary>
        /// Sends the current profile selection and then a snapshot; import and restore also run it
        /// after changing checks.
        /// </summary>
        public RelayCommand CollectSelectedProfilesCommand
        {
            get
            {
                return collectSelectedProfilesCommand
                  ?? (collectSelectedProfilesCommand = new RelayCommand(() =>
                  {
                      RaisePropertyChanged(SelectedProfilesPropertyName);
                      SendSelectedProfilesMessage(SelectedProfiles);
                      UpdateTaskSettingsIfPossible();
                  }));
            }
        }

        private void SendSelectedProfilesMessage(List<Profile> profiles)
        {
            MessengerInstance.Send<SelectedProfilesMessage>(new SelectedProfilesMessage(profiles));
        }

        RelayCommand importCustomProfile;
        public RelayCommand ImportCustomProfile
        {
            get
            {
                return importCustomProfile
                  ?? (importCustomProfile = new RelayCommand(async () =>
                  {
                      // Shows a WinForms file dialog limited to .kxp files; FileName stays empty
                      // when nothing is chosen, and then no import runs.
                      System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                      {
                          Filter = "KXP files (*.kxp)|*.kxp",
                      };
                      openFileDialog.ShowDialog();
                      if (!string.IsNullOrEmpty(openFileDialog.FileName))
                      {
                          await extractProfilesFromKXPFile(openFileDialog.FileName);
                      }
                  }));
            }
        }

        /// <summary>
        /// Starts the copy and extraction on a pool thread and shows a cancel-only preparing dialog
        /// meanwhile. The worker closes that dialog with "Copied" when it finishes, whether it
        /// succeeded or not; any other result means the user dismissed it, and the token is
        /// cancelled so the copy step stops at its next check. The dialog result is returned.
        /// </summary>
        private async Task<string> extractProfilesFromKXPFile(string toImportKXPLoc)
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            _ = Task.Run(() => copyImportedKXPFileToProfileToPreserveKXPWhenErrorOccurs(toImportKXPLoc, cancel));

            var message = await DialogUtility.Show(Resource.PREPARING, Resource.PREPARING_PACKAGE, MessageDialogIconEnum.INFORMATION, MessageDialogButtonEnum.CANCEL);

            if (!message.Equals("Copied"))
            {
                cancel.Cancel();
            }

            return message;
        }

        /// <summary>
        /// Copies the chosen file under the driver folder, extracts its profiles and merges them on
        /// the UI thread: new names are added, and an existing unchecked profile of the same name
        /// is checked by rebuilding ProfileList as a new collection, which replaces the bound
        /// reference. After each profile the header is refreshed and selection and snapshot are
        /// sent. Any exception shows an invalid-file error before the preparing dialog is closed.
        /// </summary>
        private async Task copyImportedKXPFileToProfileToPreserveKXPWhenErrorOccurs(string toImportKXPLoc, CancellationTokenSource cancel)
        {
            try
            {
                IEnumerable<Profile> profilesToImport = profilesService.ExtractProfilesFromCustomKXPFile(copyImportedKXPFileToProfile(toImportKXPLoc, cancel.Token), cancel.Token);
                if (cancel.Token.IsCancellationRequested)
                {
                    cancel.Cancel();
                }
                foreach (Profile profile in profilesToImport)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!ProfileList.Any(x => x.Name == profile.Name))
                        {
                            ProfileList.Add(profile);
                        }
                        else
                        {
                            if (!ProfileList.First(x => x.Name == profile.Name).IsChecked)
                            {
                                ObservableCollection<Profile> tempProfileList = new ObservableCollection<Profile>();
                                foreach (Profile p in ProfileList)
                                {
                                    if (p.Name == profile.Name)
                                    {
                                        p.IsChecked = true;
                                    }
                                    tempProfileList.Add(p);
                                }
                                ProfileList = tempProfileList;
                            }
                            Log.Information("Profile name already exists: {Profile}", profile.Name);
                        }
                        RaisePropertyChanged(StringHeaderPropertyName);
                        CollectSelectedProfilesCommand.Execute(null);
                    });
                }
            }
            catch
            {
                await DialogUtility.Show(Resource.ERROR, Resource.INVALID_FILE, MessageDialogIconEnum.ERROR);
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                DialogUtility.Close("Copied");
            });
        }

        /// <summary>
        /// Copies the file into Utility\PostInst\ImportedProfiles under the driver's
        /// ActualLocation, creating that folder if needed, and returns the new path. Cancellation
        /// is checked before naming and before copying and throws OperationCanceledException.
        /// Errors are logged and rethrown to the caller.
        /// </summary>
        private string copyImportedKXPFileToProfile(string filePath, CancellationToken cancel)
        {
            try
            {
                string profileImportedLoc = Path.Combine(Path.Combine(SelectedDriver.ActualLocation,"Utility","PostInst"),"ImportedProfiles");
                if (!Directory.Exists(profileImportedLoc))
                {
                    Directory.CreateDirectory(profileImportedLoc);
                }

                if (cancel.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }
                string importedKXPLoc = Path.Combine(profileImportedLoc, Path.GetFileName(filePath));

                string importedKXPFilename = Path.GetFileNameWithoutExtension(filePath);

                // On a name clash a numeric suffix is added. Example: importing office.kxp when
                // office.kxp and office1.kxp exist: both start with "office", the longest sorts
                // last, its digit "1" gives 2, so the copy is office2.kxp. With only office.kxp
                // present the suffix text is empty, TryParse leaves 0, and the copy is
                // office0.kxp.
                if (File.Exists(importedKXPLoc))
                {
                    var existingKXPFileList = Directory.GetFiles(profileImportedLoc).Where(x => Path.GetFileNameWithoutExtension(x).StartsWith(importedKXPFilename, StringComparison.OrdinalIgnoreCase)).ToArray();
                    // Shorter names first, so "office10" sorts after "office9".
                    Array.Sort(existingKXPFileList, (a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
                    // Only digits after the base name are kept, so a file named officeA3 yields 3.
                    string stringNumericSuffix = string.Concat(Path.GetFileNameWithoutExtension(existingKXPFileList.Last()).Substring(importedKXPFilename.Length).Where(char.IsDigit));
                    int numericSuffix = 0;
                    if (int.TryParse(stringNumericSuffix, out numericSuffix))
                    {
                        numericSuffix += 1;
                    }
                    string newImportedKXPFilename = importedKXPFilename + numericSuffix.ToString() + Path.GetExtension(importedKXPLoc);

                    importedKXPLoc = Path.Combine(profileImportedLoc, newImportedKXPFilename);
                }

                Log.Information("Copying KXP file from {ToImportKXPLoc} to {ImportedKXPLoc}", filePath, importedKXPLoc);
                if (cancel.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }
                File.Copy(filePath, importedKXPLoc);
                return importedKXPLoc;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while copying KXP file.");
                throw;
            }
        }
        #endregion

        #region Fields

        public const string SelectedTaskSettingsPropertyName = "SelectedTaskSettings";
        TaskSettings selectedTaskSettings;

        private const string SelectedDriverPropertyName = "SelectedDriver";
        Driver selectedDriver;

        public const string SelectedPrinterPropertyName = "SelectedPrinter";
        Printer selectedPrinter;

        public TaskSettings SelectedTaskSettings
        {
            get
            {
                // Each read builds a new TaskSettings holding only the printer and port values
                // and, as a side effect, sends a full snapshot. SelectedPort has to be non-null
                // here, since its PortName is read directly.
                selectedTaskSettings = new TaskSettings
                {
                    IsPrinterDefault = IsPrinterDefault,
                    IsPrinterShared = IsPrinterShared,
                    PrinterAddress = SelectedPort.PortName,
                    PrinterName = PrinterName,
                    PrinterShareName = ShareName,
                    IsPublishActiveDirectory = IsPublishActiveDirectory,
                    PortInfoIntegration = SelectedPort,
                };
                UpdateTaskSettingsIfPossible();
                return selectedTaskSettings;
            }

            set
            {
                Set(SelectedTaskSettingsPropertyName, ref selectedTaskSettings, value);
            }
        }

        /// <summary>
        /// Set only from SelectedDriverMessage; SetSelectedDevice and the plugin, profile and
        /// import code all read it.
        /// </summary>
        public Driver SelectedDriver
        {
            get => selectedDriver;
            set
            {
                Set(SelectedDriverPropertyName, ref selectedDriver, value);
            }
        }

        public Printer SelectedPrinter
        {
            get => selectedPrinter;
            set
            {
                Set(SelectedPrinterPropertyName, ref selectedPrinter, value);
            }
        }

        /// <summary>
        /// Set from UpdateDriverConfigDialogMessage and passed to plugin retrieval;
        /// IsNetManagerSupported also reads it.
        /// </summary>
        public bool IsRunner
        {
            get => isRunner; set
            {
                Set(IsRunnerPropertyName, ref isRunner, value);
            }
        }
        public const string IsRunnerPropertyName = "IsRunner";
        bool isRunner;

        /// <summary>
        /// Created afresh in SetSelectedDevice for each device whose driver name contains "KX"; any
        /// other device leaves the previous service, and it is null until the first such device.
        /// </summary>
        private IDriverSettingsService driverSettingsService;
        /// <summary>
        /// Settings read from the driver data file by GetSettings; each Populate method walks it.
        /// </summary>
        private IEnumerable<BaseSetting> DriverSettingsList;
        /// <summary>
        /// Entry point from the INF reader for the selected driver; used for the printer model name
        /// and the duplex default.
        /// </summary>
        string driverEntryPointLocation;
        string driverFilePath;
        private readonly IProfilesService profilesService;
        private readonly IPluginService pluginsService;
        private readonly IINFReader infReader;
        private readonly IPortManagerService portManagerService;
        private readonly SystemUtility systemUtility;
        #endregion

        /// <summary>
        /// Stores the services and registers for messages at once, so the instance reacts to
        /// messages from construction on; the driver settings service is created later, per device.
        /// </summary>
        public DriverSettingsViewModel(IPluginService pluginsService, IProfilesService profilesService, IPortManagerService portManagerService, IINFReader infReader, SystemUtility systemUtility)
        {
            this.infReader = infReader;
            this.profilesService = profilesService;
            this.pluginsService = pluginsService;
            this.portManagerService = portManagerService;
            this.systemUtility = systemUtility;
            RegisterMessages();
        }

        /// <summary>
        /// Reapplies saved selections of plugins, profiles or device options. The first item's
        /// runtime type picks the branch, so an empty list does nothing. Items are matched to the
        /// live lists by equality, and a saved profile whose Description is the CUSTOM_PROFILE
        /// resource text is added when absent. Each branch ends by running a collect command, which
        /// sends a selection message and a snapshot.
        /// </summary>
        private void ReadDataFromSelectedTaskSettings<T>(IList<T> items)
        {
            object item = null;
            if (items.Count != 0)
            {
                item = items[0];
            }


            if (item != null)
            {
                if (item.GetType() == typeof(Plugin))
                {
                    foreach (T selectedItem in items)
                    {
                        Plugin plugin = selectedItem as Plugin;
                        if (PluginList.Count != 0 && PluginList.Contains(plugin))
                        {
                            PluginList[PluginList.IndexOf(plugin)].IsChecked = true;
                        }
                    }
                    CollectSelectedPluginsCommand.Execute(null);
                }
                if (item.GetType() == typeof(Profile))
                {
                    foreach (T selectedItem in items)
                    {
                        Profile profile = selectedItem as Profile;
                        if (ProfileList.Contains(profile))
                        {
                            ProfileList[ProfileList.IndexOf(profile)].IsChecked = true;
                        }
                        else if (profile.Description == Resource.CUSTOM_PROFILE)
                        {
                            ProfileList.Add(profile);
                            ProfileList[ProfileList.IndexOf(profile)].IsChecked = true;
                        }
                    }
                    CollectSelectedProfilesCommand.Execute(null);
                }

                if (item.GetType() == typeof(DeviceOption))
                {
                    foreach (T selectedItem in items)
                    {
                        DeviceOption deviceOption = selectedItem as DeviceOption;
                        if (DeviceOptionList.Contains(deviceOption))
                        {
                            DeviceOptionList[DeviceOptionList.IndexOf(deviceOption)].IsSelected = true;
                        }
                    }
                    CollectSelectedProfilesCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Checks the lock flag for each saved key to lock and the unlock flag for each key to
        /// unlock, skipping unknown keys. The flag setters apply the pairing rule, so a checked
        /// lock flag turns its unlock partner off, and they rebuild ToLockList and ToUnlockList
        /// from the flags.
        /// </summary>
        private void ReadDataFromLockSettings(LockSettingData lockSettingData)
        {
            foreach (string toLock in lockSettingData.SettingsToLock)
            {
                if (lockSettingPairs.TryGetValue(toLock, out List<string> settingsToLock))
                {
                    string lockPropertyName = settingsToLock[0];
                    System.Reflection.PropertyInfo lockProperty = GetType().GetProperty(lockPropertyName);
                    if (lockProperty != null && lockProperty.PropertyType == typeof(bool))
                    {
                        lockProperty.SetValue(this, true);
                    }
                }
            }

            foreach (string toUnlock in lockSettingData.SettingsToUnlock)
            {
                if (lockSettingPairs.TryGetValue(toUnlock, out List<string> settingsToUnlock))
                {
                    string unlockPropertyName = settingsToUnlock[1];
                    System.Reflection.PropertyInfo unlockProperty = GetType().GetProperty(unlockPropertyName);
                    if (unlockProperty != null && unlockProperty.PropertyType == typeof(bool))
                    {
                        unlockProperty.SetValue(this, true);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the password choice for the two job types that have one; other types need
        /// nothing here. SetSelectedSettings calls it after SelectedJobStorageType, so the rebuilt
        /// config uses the restored type.
        /// </summary>
        private void ReadDataFromJobStorageInfo(JobStorageData jobStorageData)
        {
            switch (jobStorageData.JobType)
            {
                case "PRIVATEPRINT":
                    IsPrivPrintSpecifyPasswordSelected = jobStorageData.IsSpecifyPassword;
                    break;
                case "JOBSTORAGE":
                    IsJobStorageSpecifyPasswordSelected = jobStorageData.IsSpecifyPassword;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// SelectedSettingsMessage and SelectedPluginsMessage are also sent by this class, so it
        /// receives its own sends of both.
        /// </summary>
        private void RegisterMessages()
        {
            MessengerInstance.Register<SelectedDeviceMessage>(this, SetSelectedDevice);
            MessengerInstance.Register<SelectedDriverMessage>(this, SetSelectedDriver);
            MessengerInstance.Register<SelectedSettingsMessage>(this, SetSelectedSettings);
            MessengerInstance.Register<SelectedDriverActionMessage>(this, SetSelectedAction);
            MessengerInstance.Register<ResetViewModelMessage>(this, HandleResetViewModelMessage);
            MessengerInstance.Register<UpdateDriverConfigDialogMessage>(this, HandleUpdateDriverConfigDialogMessage);
            MessengerInstance.Register<SelectedPluginsMessage>(this, HandleSelectedPluginsMessage);
            MessengerInstance.Register<TurnOffInitialValidationMessage>(this, TurnOffInitialValidationForSetting);
        }

        /// <summary>
        /// Only stores the driver; SetSelectedDevice reads it to do the loading, so this message
        /// needs to arrive first.
        /// </summary>
        private void SetSelectedDriver(SelectedDriverMessage message)
        {
            SelectedDriver = message.Driver;
        }

        private async void SetSelectedSettings(SelectedSettingsMessage message)
        {
            // IsSelectedDeviceAddOrModified is true only while this class sends its own snapshot,
            // so the echo of that send is ignored and only settings from elsewhere are applied.
            if (message.Settings != null && !IsSelectedDeviceAddOrModified)
            {
                IsPrinterDefault = message.Settings.IsPrinterDefault;
                IsPrinterShared = message.Settings.IsPrinterShared;
                PortName = message.Settings.PrinterAddress;
                PreviousPrinterName = message.Settings.PreviousPrinterName;
                PrinterName = message.Settings.PrinterName;
                ShareName = message.Settings.PrinterShareName;
                IsPublishActiveDirectory = message.Settings.IsPublishActiveDirectory;
                SelectedPaperSource = message.Settings.PaperSource;
                SelectedPaperDestination = message.Settings.PaperOutput;
                ConfigRadioButtonIfPossible(SettingEnum.COLOR_MODE, message.Settings.ColorMode);
                ConfigRadioButtonIfPossible(SettingEnum.DUPLEX, message.Settings.Duplex);
                // bool.Parse expects "True" or "False" in any case, which is what
                // UpdateTaskSettingsIfPossible writes; other text throws.
                RAMDisk = bool.Parse(message.Settings.RamDisk);
                SilentAutoConfig = bool.Parse(message.Settings.SilentAutoConfig);
                SelectedPDLMode = message.Settings.PDLMode;
                KNMIntegration = message.Settings.KNMIntegration;
                // The saved port is matched on both Name and PortName; when it is not installed
                // SelectedPort becomes null.
                SelectedPort = InstalledPortList.FirstOrDefault(x => ((x.Name == message.Settings.PortInfoIntegration.Name) && (x.PortName == message.Settings.PortInfoIntegration.PortName)));
                SelectedPrintSize = message.Settings.PrintSize;
                SelectedPageSize = message.Settings.PageSize;
                // The lists are assigned from saved data first, then the flags are set by name;
                // the flag setters rebuild the lists from the flags, so the final lists follow the
                // flags.
                this.ToLockList = message.Settings.LockSettingInfo.SettingsToLock;
                this.ToUnlockList = message.Settings.LockSettingInfo.SettingsToUnlock;
                ReadDataFromLockSettings(message.Settings.LockSettingInfo);
                // The saved lock password is written to both the password and the confirmation
                // string, so the two match after a restore.
                IsPasswordSettingChecked = message.Settings.LockSettingInfo.WithPassword;
                LockUnlockSettingPasswordString = message.Settings.LockSettingInfo.LockSettingPassword;
                LockUnlockSettingConfirmationPasswordString = message.Settings.LockSettingInfo.LockSettingPassword;
                MultiPagesPerSheetUserConfig = message.Settings.MultiPagesInfo;
                // The enable flag is set before count and layout: turning it off resets both to
                // defaults, which the next two assignments then overwrite with the saved values.
                IsMultiplePagesPerSheet = message.Settings.MultiPagesInfo.MultiplePagesPerSheetEnabled;
                SelectedPagesPerSheet = message.Settings.MultiPagesInfo.PagesPerSheet;
                SelectedLayoutMode = message.Settings.MultiPagesInfo.LayoutMode;
                IsPrintBorders = message.Settings.MultiPagesInfo.IsPrintBorders;
                IsPasswordProtectChecked = message.Settings.PasswordProtectSetting.IsAdminSettingsPasswordProtected;
                ProtectSettingPasswordString = message.Settings.PasswordProtectSetting.ProtectAdminSettingsPassword;
                ProtectSettingConfirmationPasswordString = message.Settings.PasswordProtectSetting.ProtectAdminSettingsPassword;
                IsUserLogin = message.Settings.UserLoginData.IsUserLogin;
                IsNamePromptChecked = message.Settings.UserLoginData.IsNamePromptChecked;
                SpecificName = message.Settings.UserLoginData.SpecificName;
                SpecificNamePassword = new NetworkCredential("", message.Settings.UserLoginData.SpecificNamePassword).SecurePassword;
                IsJobAccounting = message.Settings.JobAccountingData.IsJobAccounting;
                IsAccountIdPromptChecked = message.Settings.JobAccountingData.IsAccountIdPromptChecked;
                SpecificAccountId = message.Settings.JobAccountingData.SpecificAccountId;
                // Enabling is restored before the type; turning storage off resets the type to the
                // first entry, which the next line replaces with the saved type.
                IsJobStorageEnabled = message.Settings.JobStorageInfo.IsJobEnabled;
                SelectedJobStorageType = message.Settings.JobStorageInfo.JobType;
                IsSpecifyBoxNumberSelected = message.Settings.JobStorageInfo.IsSpecifyBoxNumber;
                SpecificBoxNumber = message.Settings.JobStorageInfo.BoxSpecificNumber;
                SpecificBoxPassword = message.Settings.JobStorageInfo.BoxSpecificPassword;

                ReadDataFromJobStorageInfo(message.Settings.JobStorageInfo);

                // The saved JobStorageData finally replaces the config the setters above rebuilt.
                JobStorageUserConfig = message.Settings.JobStorageInfo;

                // Waits on a pool thread until background plugin and profile retrieval has
                // finished, so the saved choices below are matched against full lists.
                await Task.Run(() =>
                {
                    while (IsPluginsRetrieving || IsProfilesRetrieving)
                    {
                    }
                });

                ReadDataFromSelectedTaskSettings(message.Settings.DeviceOptions);
                ReadDataFromSelectedTaskSettings(message.Settings.Plugins);
                ReadDataFromSelectedTaskSettings(message.Settings.Profiles);
            }
        }

        private void SetSelectedAction(SelectedDriverActionMessage message)
        {
            SelectedAction = message.Action;
        }

        private void HandleUpdateDriverConfigDialogMessage(UpdateDriverConfigDialogMessage message)
        {
            // IsNetManagerSupported depends on IsRunner but has no field, so its change is raised
            // here.
            IsRunner = message.IsRunner;
            RaisePropertyChanged(IsNetManagerPropertyNameSupported);
        }

        private void SetSelectedDevice(SelectedDeviceMessage message)
        {
            // A null device keeps the previously selected printer.
            if (message.Device != null)
            {
                SelectedPrinter = new Printer()
                {
                    Name = message.Device.Name,
                    Image = message.Device.Image
                };
            }
            if (SelectedDriver != null)
            {
                // Pages are first shown or hidden by whether the driver name contains "KX"; later
                // calls can hide some of them again.
                Featured("Basic", SelectedDriver.Name.Contains("KX"));
                Featured("Advanced", SelectedDriver.Name.Contains("KX"));
                Featured("Admin", SelectedDriver.Name.Contains("KX"));
                Featured("Layout", SelectedDriver.Name.Contains("KX"));
                Featured("Job", SelectedDriver.Name.Contains("KX"));
                Featured("Profiles", SelectedDriver.Name.Contains("KX"));
                driverEntryPointLocation = infReader.GetEntryPoint(SelectedDriver);
                driverFilePath = infReader.GetInfLocation(driverEntryPointLocation);
                PopulatePortName(SelectedDriver, SelectedPrinter);
                if (SelectedDriver.Name.Contains("KX"))
                {
                    driverSettingsService = new KXDriverSettingsService();
                    driverSettingsService.DriverFileLocation = infReader.GetDataFileFullPath(driverFilePath, SelectedPrinter.Name);
                    // Settings are read only when the data file exists and its extension does not
                    // contain ".md"; otherwise the Basic, Advanced and Layout pages are hidden.
                    if (File.Exists(driverSettingsService.DriverFileLocation) && !Path.GetExtension(driverSettingsService.DriverFileLocation).Contains(".md"))
                    {
                        DriverSettingsList = driverSettingsService.GetSettings();
                        // Order matters: PopulatePDLToggleBox sets IsRAMDiskSupported, which
                        // PopulateDeviceOptionList reads.
                        PopulatePaperSourceAndDestination();
                        PopulatePDLToggleBox();
                        PopulateDeviceOptionList();
                        if (driverSettingsService.IsSupported(SettingEnum.IS_MULTI_PAGES_PER_SHEET))
                        {
                            ResetMultiPagesPerSheetSetting();
                        }
                        else
                        {
                            Featured("Layout", false);
                        }
                    }
                    else
                    {
                        Featured("Basic", false);
                        Featured("Advanced", false);
                        Featured("Layout", false);
                    }

                    // The job storage type list is loaded for every "KX" driver, even without a
                    // readable data file.
                    PopulateJobStorageTypeOption();
                }

                // Plugins and profiles load in the background for any driver; PopulatePortName
                // above has already set PrinterName, which profile listing uses.
                PopulatePluginList();
                PopulateProfileList();
            }
        }

        /// <summary>
        /// Clears everything back to defaults, but only when the message targets
        /// ViewModelName.DriverSettings. Most assignments go through setters, so the reset sends
        /// many snapshots along the way.
        /// </summary>
        public void HandleResetViewModelMessage(ResetViewModelMessage message)
        {
            if (message.ViewModelName != ViewModelName.DriverSettings)
            {
                return;
            }
            SelectedPlugins.Clear();
            SelectedProfiles.Clear();
            PluginList.Clear();
            ProfileList.Clear();
            IsPublishActiveDirectory = false;
            IsPrinterDefault = false;
            IsPrinterShared = false;
            PortName = "";
            PreviousPrinterName = "";
            PrinterName = "";
            ShareName = "";
            PaperDestination.Clear();
            SelectedPaperDestination = "";
            PaperSource.Clear();
            SelectedPaperSource = "";
            ColorModeList.Clear();
            ColorMode = "";
            DuplexList.Clear();
            Duplex = "";
            // Turning multi-pages off reloads both option lists through
            // ResetMultiPagesPerSheetSetting; the two Clear calls right after leave them empty.
            IsMultiplePagesPerSheet = false;
            PagesPerSheetOptionList.Clear();
            LayoutModeOptionList.Clear();
            RAMDisk = false;
            SilentAutoConfig = false;
            KNMIntegration = new KNMData()
            {
                IsEnabled = false,
            };
            // Replaced with empty lists; the list, password and lock-flag assignments below
            // rebuild it again.
            LockSettingUserConfig = new LockSettingData()
            {
                SettingsToLock = new List<string>(),
                SettingsToUnlock = new List<string>(),
            };
            // Assigning false clears the SECURITY lock pair through the setter.
            IsSecWaterMarkSelectedForInstall = false;
            ToLockList = new List<string>();
            ToUnlockList = new List<string>();
            IsPasswordSettingChecked = false;
            LockUnlockSettingConfirmationPasswordString = "";
            LockUnlockSettingConfirmationPassword = null;
            LockUnlockSettingPasswordString = "";
            LockUnlockSettingPassword = null;
            // Runs after the lists are emptied; the flag setters rebuild both lists from the now
            // false flags.
            ResetLockSetting();
            PDLModeList.Clear();
            SelectedPDLMode = "";
            PrintSize.Clear();
            SelectedPrintSize = "";
            PageSize.Clear();
            SelectedPageSize = "";
            SpecificName = "";
            SpecificNamePassword = null;
            ProtectSettingPasswordString = "";
            ProtectSettingPassword = null;
            ProtectSettingConfirmationPasswordString = "";
            ProtectSettingConfirmationPassword = null;
            IsNamePromptChecked = false;
            IsUserLogin = false;
            IsPasswordProtectChecked = false;
            IsJobAccounting = false;
            IsAccountIdPromptChecked = false;
            SpecificAccountId = "";
            SelectedDeviceOptions.ForEach(x => x.IsSelected = false);
            // Turning storage off also resets the type list and box choices through its setter;
            // the explicit config that follows replaces the one that setter built.
            IsJobStorageEnabled = false;
            JobStorageUserConfig = new JobStorageData
            {
                IsJobEnabled = false
            };
        }

        #region Internal Dto Messaging Methods

        /// <summary>
        /// Echo guard for SetSelectedSettings, true only during the Send in
        /// UpdateTaskSettingsIfPossible.
        /// </summary>
        bool IsSelectedDeviceAddOrModified { get; set; }

        private void UpdateTaskSettingsIfPossible()
        {
            // Builds a complete TaskSettings from the current properties and sends it; there is no
            // condition, so every call sends. Radio selections go out as button Values, booleans
            // as "True" or "False", and secrets are blanked when their option is off: the admin
            // password without protection, the login name and password under the name prompt, the
            // account id under the id prompt.
            TaskSettings taskSettings = new TaskSettings
            {
                IsPublishActiveDirectory = IsPublishActiveDirectory,
                IsPrinterDefault = IsPrinterDefault,
                IsPrinterShared = IsPrinterShared,
                PreviousPrinterName = PreviousPrinterName,
                PrinterName = PrinterName,
                PrinterShareName = ShareName,
                PaperSource = SelectedPaperSource,
                PaperOutput = SelectedPaperDestination,
                ColorMode = ConfigRadioButtonParamIfPossible(SettingEnum.COLOR_MODE, ColorMode),
                Duplex = ConfigRadioButtonParamIfPossible(SettingEnum.DUPLEX, Duplex),
                MultiPagesInfo = MultiPagesPerSheetUserConfig,
                RamDisk = RAMDisk.ToString(),
                SilentAutoConfig = SilentAutoConfig.ToString(),
                PDLMode = SelectedPDLMode,
                KNMIntegration = KNMIntegration,
                LockSettingInfo = LockSettingUserConfig,
                JobStorageInfo = JobStorageUserConfig,
                Plugins = SelectedPlugins,
                Profiles = SelectedProfiles,
                PortInfoIntegration = SelectedPort,
                PrinterAddress = SelectedPort == null ? "" : SelectedPort.PortName,
                PrintSize = SelectedPrintSize,
                PageSize = SelectedPageSize,
                PasswordProtectSetting = new PasswordProtectSetting
                {
                    IsAdminSettingsPasswordProtected = IsPasswordProtectChecked,
                    ProtectAdminSettingsPassword = IsPasswordProtectChecked ? ProtectSettingPasswordString : "",
                },
                UserLoginData = new UserLoginData
                {
                    IsUserLogin = IsUserLogin,
                    IsNamePromptChecked = IsNamePromptChecked,
                    SpecificName = IsNamePromptChecked ? "" : SpecificName,
                    SpecificNamePassword = IsNamePromptChecked ?  null : new NetworkCredential(string.Empty, SpecificNamePassword).Password,
                },
                JobAccountingData = new JobAccountingData
                {
                    IsJobAccounting = IsJobAccounting,
                    IsAccountIdPromptChecked = IsAccountIdPromptChecked,
                    SpecificAccountId = IsAccountIdPromptChecked ? "" : SpecificAccountId,
                },
                DeviceOptions = SelectedDeviceOptions,
            };
            // The messenger delivers synchronously, so raising the flag only around this call lets
            // SetSelectedSettings in this class skip the echo while other recipients still get the
            // snapshot.
            IsSelectedDeviceAddOrModified = true;
            MessengerInstance.Send<SelectedSettingsMessage>(new SelectedSettingsMessage(taskSettings));
            IsSelectedDeviceAddOrModified = false;
        }

        /// <summary>
        /// Tells other view models whether a page, named by keys such as "Basic", "Advanced",
        /// "Admin", "Layout", "Job", "Profiles" or "Plugins", should be available.
        /// </summary>
        private void Featured(string page, bool isSupported)
        {
            MessengerInstance.Send<PageSupportedMessage>(new PageSupportedMessage(page, isSupported));
        }     
        #endregion

    }
}
