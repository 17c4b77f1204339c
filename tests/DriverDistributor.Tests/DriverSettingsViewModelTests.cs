/*
 * Drives DriverSettingsViewModel and the configuration page view model through the MvvmLight
 * default messenger, the channel their message handlers listen on. The constructor resets the
 * messenger, builds the view model over real services, and records every SelectedSettingsMessage
 * it publishes, so Last is the package sent after the latest change. The Messenger collection
 * keeps these tests from running alongside other classes that use the same static messenger.
 * Dispose resets it again, so no registration leaks into the next test.
 */
using System;
using System.Collections.Generic;
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Services;
using DriverDistributor.Common.ViewModels;
using DriverDistributor.Common.ViewModels.DriverSettings;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DriverDistributor.Tests
{
    [Collection("Messenger")]
    public class DriverSettingsViewModelTests : IDisposable
    {
        /// <summary>
        /// Every TaskSettings package the view model publishes, in order; Last throws when none was
        /// sent yet.
        /// </summary>
        private readonly List<TaskSettings> _published = new List<TaskSettings>();
        private readonly DriverSettingsViewModel _settings;

        public DriverSettingsViewModelTests()
        {
            Messenger.Reset();
            var localization = new LocalizationService();
            var system = new SystemUtility();
            _settings = new DriverSettingsViewModel(new PluginService(localization, system), new ProfilesService(), new PortManagerService(), new INFReader(localization, system), system);
            // Registered after the view model is built, so a package published during construction
            // is not recorded.
            Messenger.Default.Register<SelectedSettingsMessage>(this, m => _published.Add(m.Settings));
        }

        public void Dispose() => Messenger.Reset();

        private TaskSettings Last => _published[_published.Count - 1];

        [Fact]
        public void ConfigurationPageShowsAndHidesTabsFromPageSupportedMessages()
        {
            // Starts with the printer tab unselected: a supported page leaves it so, while an
            // unsupported Layout page selects it and leaves the Basic tab supported.
            var page = new DriverConfigurationViewModel { IsPrinterTabSelected = false };

            Messenger.Default.Send(new PageSupportedMessage("Profiles", true));
            Assert.False(page.IsPrinterTabSelected);
            Messenger.Default.Send(new PageSupportedMessage("Layout", false));
            Assert.False(page.IsLayoutTabSupported);
            Assert.True(page.IsPrinterTabSelected);
            Assert.True(page.IsBasicTabSupported);
            Messenger.Default.Send(new PageSupportedMessage("Layout", true));
            Assert.True(page.IsLayoutTabSupported);
        }

        [Fact]
        public void PublishesEachChangeAndLoadsSavedSettings()
        {
            // Each property change publishes a whole package; RamDisk comes out as the text False
            // though the test never sets it.
            _settings.PrinterName = "Office";
            _settings.IsPrinterShared = true;
            Assert.Equal("Office", Last.PrinterName);
            Assert.True(Last.IsPrinterShared);
            Assert.Equal("False", Last.RamDisk);

            // Its own package does not come back to it; a saved one from elsewhere is loaded.
            var saved = Last;
            saved.PrinterName = "Saved";
            saved.PrinterShareName = "share";
            // Locking ECOPRINT with a password checks that the lock lists and the password are
            // loaded into the matching check boxes and password string.
            saved.LockSettingInfo = new LockSettingData { SettingsToLock = new List<string> { "ECOPRINT" }, SettingsToUnlock = new List<string>(), WithPassword = true, LockSettingPassword = "pw" };
            Messenger.Default.Send(new SelectedSettingsMessage(saved));
            Assert.Equal("Saved", _settings.PrinterName);
            Assert.Equal("share", _settings.ShareName);
            Assert.True(_settings.IsLockCheckedEcoprint);
            Assert.False(_settings.IsUnlockCheckedEcoprint);
            Assert.Equal("pw", _settings.LockUnlockSettingPasswordString);
        }

        [Fact]
        public void LockAndUnlockBoxesOfASettingExcludeEachOther()
        {
            // Checking lock clears unlock for the same setting, puts its name in SettingsToLock
            // and enables the password settings.
            _settings.IsLockCheckedDuplex = true;
            Assert.False(_settings.IsUnlockCheckedDuplex);
            Assert.Equal(new[] { "DUPLEX" }, Last.LockSettingInfo.SettingsToLock);
            Assert.True(_settings.IsPasswordSettingsEnabled);

            _settings.IsUnlockCheckedDuplex = true;
            Assert.False(_settings.IsLockCheckedDuplex);
            Assert.Empty(Last.LockSettingInfo.SettingsToLock);
            Assert.Equal(new[] { "DUPLEX" }, Last.LockSettingInfo.SettingsToUnlock);

            // The command takes the setting name as its parameter and clears both boxes, after
            // which the password settings are disabled again.
            _settings.ClearLockSettingOptionsCommand.Execute("DUPLEX");
            Assert.False(_settings.IsLockCheckedDuplex || _settings.IsUnlockCheckedDuplex);
            Assert.Empty(Last.LockSettingInfo.SettingsToUnlock);
            Assert.False(_settings.IsPasswordSettingsEnabled);
        }

        [Fact]
        public void SelectingADeviceOfAKxPackageFillsThePrinterUntilThePortListNeedsWindows()
        {
            using (var files = new TestFiles())
            {
                // A minimal INF: the manufacturer line points to the NTamd64 model list, whose
                // entry maps the full model name to a section naming P200.XML as data file.
                files.Write("KX.inf", "[Manufacturer]\n\"Example\"=Example,NTamd64\n[Example.NTamd64]\n\"Example Printer 200 KX\"=P200,USBPRINT\\P200\n[P200]\nDataFile=P200.XML\n");
                // The PNF names the INF, which is how the reader gets from the driver folder to
                // the model list.
                files.Write("KX.pnf", "[Private]\nInf=.\\KX.inf\n");
                // A data file whose only feature is KACT support.
                files.Write("P200.XML", "<driver><model><SupportKACT>Yes</SupportKACT></model></driver>");
                var page = new DriverConfigurationViewModel();
                // Marks the Basic tab unsupported first, so the check at the end shows that
                // selecting the device turned it back on.
                Messenger.Default.Send(new PageSupportedMessage("Basic", false));

                // Selecting the driver first gives the later device message a package folder to
                // look in.
                Messenger.Default.Send(new SelectedDriverMessage(new Driver { Name = "KX DRIVER", ActualLocation = files.Root }));
                // The installed ports come from WMI, which only Windows has: the handler stops there.
                var stop = Assert.Throws<System.Reflection.TargetInvocationException>(() => Messenger.Default.Send(new SelectedDeviceMessage(new DeviceViewModel { Name = "Printer 200" })));
                // The messenger calls handlers by reflection, so the handler's
                // NotImplementedException arrives wrapped in TargetInvocationException.
                Assert.IsType<NotImplementedException>(stop.InnerException);

                // Everything done before the port lookup stays: the printer is selected, named
                // with the full model name from the INF and published, and the Basic tab is
                // supported again.
                Assert.Equal("Printer 200", _settings.SelectedPrinter.Name);
                Assert.Equal("Example Printer 200 KX", _settings.PrinterName);
                Assert.Equal("Example Printer 200 KX", Last.PrinterName);
                Assert.True(page.IsBasicTabSupported);
            }
        }

        [Fact]
        public void KnmDialogRaisesItsPolicyFlagsUnderTheirOwnNames()
        {
            var knm = new KNMConfigurationViewModel();
            var raised = new List<string>();
            knm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            knm.NoNotificationPolicyConflicts = true;
            knm.NoPopupPolicyConflictContinue = false;
            // Both set calls raise one notification each, named after the property that was set,
            // in the order set.
            Assert.Equal(new[] { nameof(knm.NoNotificationPolicyConflicts), nameof(knm.NoPopupPolicyConflictContinue) }, raised);
        }

        [Fact]
        public void ResetsOnlyOnItsOwnResetMessage()
        {
            _settings.PrinterName = "Office";
            _settings.IsLockCheckedEcoprint = true;
            _settings.DeviceOptionList.Add(new DeviceOption { Description = "Finisher", IsSelected = true });

            // A reset addressed to another view model leaves this one unchanged.
            Messenger.Default.Send(new ResetViewModelMessage(ViewModelName.DeleteDriver));
            Assert.Equal("Office", _settings.PrinterName);

            // Its own reset clears the name to an empty string and clears the lock boxes and the
            // device options, and the published package shows the cleared lists.
            Messenger.Default.Send(new ResetViewModelMessage(ViewModelName.DriverSettings));
            Assert.Equal("", _settings.PrinterName);
            Assert.False(_settings.IsLockCheckedEcoprint);
            Assert.Empty(Last.LockSettingInfo.SettingsToLock);
            Assert.Empty(Last.DeviceOptions);
        }
    }
}
