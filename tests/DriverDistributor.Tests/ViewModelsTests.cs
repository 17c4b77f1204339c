/*
 * Drives two view models only through Messenger.Default and checks the state they expose. Each
 * test builds a view model, sends messages and reads properties. Resetting the messenger before
 * and after keeps registrations from other tests out.
 */
using System;
using System.Linq;
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.ViewModels;
using DriverDistributor.Localization;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DriverDistributor.Tests
{
    // The view models listen on Messenger.Default, so the classes that use it share one collection.
    [Collection("Messenger")]
    public class ViewModelsTests : IDisposable
    {
        public ViewModelsTests()
        {
            // Drops registrations left by earlier tests, so only the view model built here
            // receives the messages.
            Messenger.Reset();
        }

        public void Dispose()
        {
            Messenger.Reset();
        }

        [Fact]
        public void MessageDialogShowsTheSentDialogAndTakesUpdatesOnlyForItsTitle()
        {
            var dialog = new MessageDialogViewModel();

            Messenger.Default.Send(new ShowDialogMessage(Resource.CLOSE, Resource.CLOSE_DIALOG_MESSAGE,
                MessageDialogIconEnum.QUESTION, MessageDialogButtonEnum.CANCEL | MessageDialogButtonEnum.YES));
            Assert.Equal(Resource.CLOSE, dialog.Title);
            Assert.Equal(Resource.CLOSE_DIALOG_MESSAGE, dialog.Message);
            Assert.Equal(MessageDialogIconEnum.QUESTION, dialog.IconEnum);
            // Buttons come out YES before CANCEL, whatever order the flags were combined in.
            Assert.Equal(new[] { Resource.YES, Resource.CANCEL }, dialog.Buttons.Select(b => b.Content));
            Assert.All(dialog.Buttons, b => Assert.Same(dialog.ButtonCommand, b.Command));

            // An update whose title differs from the shown dialog's is ignored.
            Messenger.Default.Send(new UpdateDialogMessage(Resource.ERROR, "other dialog"));
            Assert.Equal(Resource.CLOSE_DIALOG_MESSAGE, dialog.Message);

            Messenger.Default.Send(new UpdateDialogMessage(Resource.CLOSE, "50 %"));
            Assert.Equal("50 %", dialog.Message);

            Messenger.Default.Send(new ShowDialogMessage(Resource.ERROR, "failed", MessageDialogIconEnum.ERROR, MessageDialogButtonEnum.OK));
            // A new dialog replaces the button list rather than adding to it.
            Assert.Equal(new[] { Resource.OK }, dialog.Buttons.Select(b => b.Content));
        }

        [Fact]
        public void DeleteDriverPageTakesItsMessagesAndResetsOnlyForItself()
        {
            var page = new DeleteDriverViewModel();

            Messenger.Default.Send(new SelectedDeleteDriverMessage("startswith", "Office"));
            Messenger.Default.Send(new UpdateDeleteDriverDialogMessage(Resource.STEP3, true));
            Assert.Equal("startswith", page.SelectedFilter);
            Assert.Equal("Office", page.PrinterName);
            Assert.Equal(Resource.STEP3, page.HeaderTitle);
            Assert.True(page.IsCancel);
            // In this state the finish command cannot run.
            Assert.False(page.FinishCommand.CanExecute(null));

            Messenger.Default.Send(new ResetViewModelMessage(ViewModelName.DriverSettings));
            // A reset addressed to another view model changes nothing here.
            Assert.Equal("Office", page.PrinterName);

            Messenger.Default.Send(new ResetViewModelMessage(ViewModelName.DeleteDriver));
            // Its own reset restores the defaults: exact filter, empty name, step 2 header, no
            // cancel.
            Assert.Equal("exact", page.SelectedFilter);
            Assert.Equal("", page.PrinterName);
            Assert.Equal(Resource.STEP2, page.HeaderTitle);
            Assert.False(page.IsCancel);
        }
    }
}
