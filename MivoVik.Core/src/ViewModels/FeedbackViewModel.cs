/*
 * Collects a feedback subject, text, optional contact details and file attachments, and sends them
 * through the user service. Before adding a picked file, the attachment command checks a count
 * limit, a size limit and duplicate paths. The submit command appends the contact line and the
 * locally stored serial numbers, submits to a fixed reminder address, and closes the view on
 * success. Services are resolved from the IoC container when needed rather than injected, and each
 * Str property returns the text from GetUiText.
 */
using Acr.UserDialogs;
using Xamarin.Essentials;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class FeedbackViewModel : BaseViewModel
    {
        private string feedbackSubject;
        private string feedbackContent;
        private string feedbackContact;
        /// <summary>
        /// Created empty in the constructor. Entries are added through AttachmentEntry.Attach, and
        /// the whole list is sent on submit.
        /// </summary>
        private ObservableCollection<AttachmentEntry> attachmentFiles;
        private ICommand submitFeedBackCommand;
        private ICommand addAttactmentCommand;

        public FeedbackViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            AttachmentFiles = new ObservableCollection<AttachmentEntry>();
        }

        #region Properties

        public string FeedbackSubject
        {
            get { return feedbackSubject; }
            set { SetProperty(ref feedbackSubject, value); }
        }

        public string FeedbackContent
        {
            get { return feedbackContent; }
            set { SetProperty(ref feedbackContent, value); }
        }

        public string FeedbackContact
        {
            get { return feedbackContact; }
            set { SetProperty(ref feedbackContact, value); }
        }

        public ObservableCollection<AttachmentEntry> AttachmentFiles
        {
            get { return attachmentFiles; }
            set { SetProperty(ref attachmentFiles, value); }
        }

        public ICommand AddAttactmentCommand
        {
            get
            {
                addAttactmentCommand = addAttactmentCommand ?? new MvxAsyncCommand(async () =>
                {
                    // The count limit is checked before the picker opens, so once the limit is
                    // reached the picker is never shown.
                    if (AttachmentFiles.Count >= AppConstants.MaxAttachmentCount)
                    {
                        UserDialogs.Toast(StrAttachCountExceed, TimeSpan.FromSeconds(5));
                        return;
                    }

                    var mediaService = MvvmCross.Mvx.IoCProvider.Resolve<IMediaService>();

                    // A null result, meaning no file was chosen, skips every check and adds
                    // nothing.
                    var fileResult = await mediaService.PickFileAsync(null);
                    if (fileResult != null)
                    {
                        try
                        {
                            // The stream is opened only to read its Length and is closed right
                            // after.
                            var stream = await mediaService.OpenReadAsync(fileResult);
                            var fileSize = stream.Length;
                            stream.Close();
                            stream.Dispose();
                            // Uses >=, so a file exactly at the limit is rejected. For example, a
                            // limit of 10485760 bytes would appear in the toast as "10.0 MB".
                            if (fileSize >= AppConstants.MaxAttachmentFileSize)
                            {
                                var maxSizeMb = $"{AppConstants.MaxAttachmentFileSize / 1024f / 1024f:0.0} MB";
                                await Task.Delay(1000);
                                UserDialogs.Toast(string.Format(StrAttachLengthExceed, maxSizeMb), TimeSpan.FromSeconds(5));
                                return;
                            }

                            // Duplicates are matched by String.Equals on the full path, which is
                            // an ordinal, case-sensitive comparison.
                            if (AttachmentFiles.Any(f => f.FullPath.Equals(fileResult.FullPath)))
                            {
                                await Task.Delay(1000);
                                UserDialogs.Toast(StrAttachmentInList, TimeSpan.FromSeconds(5));
                                return;
                            }
                            AttachmentEntry entry = new AttachmentEntry(fileResult);
                            entry.Attach(AttachmentFiles);
                        }
                        catch (Exception ex)
                        {
                            // Any failure while checking or adding is only logged at debug level;
                            // the user sees no message.
                            NLog.LogManager.GetCurrentClassLogger().Debug(ex);
                        }
                    }
                });
                return addAttactmentCommand;
            }
        }

        public ICommand SubmitFeedBackCommand
        {
            get
            {
                submitFeedBackCommand = submitFeedBackCommand ?? new MvxAsyncCommand(async () =>
                {
                    // The loading indicator appears first and is hidden on both the failure and
                    // the success path below.
                    UserDialogs.ShowLoading(StrSubmitting);

                    var content = FeedbackContent;
                    if (!string.IsNullOrEmpty(FeedbackContact))
                    {
                        // For example, content "App freezes" with contact "Evenings" becomes "App
                        // freezes\nContact: Evenings". A null FeedbackContent leaves just the
                        // contact line.
                        content += $"\nContact: {FeedbackContact}";
                    }

                    // "N/A" remains if the lookup throws, and an empty list gives an empty string.
                    // For example, serials 101 and 202 produce the subject suffix " Serial: (101,
                    // 202)".
                    var serialNumbers = "N/A";
                    try
                    {
                        var serialNumbersList = await LocalData.GetAllSerialNumbers();
                        serialNumbers = string.Join(", ", serialNumbersList);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }

                    // A failed submit hides the loading dialog, shows why and keeps the screen open.
                    try
                    {
                        await UserService.SubmitFeedback(AppConstants.FeedbackReminderEmail, FeedbackSubject + $" Serial: ({serialNumbers})", content, "APP", AttachmentFiles.ToArray());
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        UserDialogs.HideLoading();
                        UserDialogs.Toast(ex.Message, TimeSpan.FromSeconds(5));
                        return;
                    }
                    UserDialogs.HideLoading();
                    UserDialogs.Toast(StrDone, TimeSpan.FromSeconds(2));
                    // The view closes only when CloseCommand reports that it can run.
                    if (CloseCommand.CanExecute())
                    {
                        CloseCommand.Execute();
                    }
                });
                return submitFeedBackCommand;
            }
        }

        #endregion Properties

        #region Services

        /// <summary>
        /// A new lookup happens on every access, so the service is never cached in this view model.
        /// </summary>
        private IUserService UserService
        {
            get
            {
                return MvvmCross.Mvx.IoCProvider.Resolve<IUserService>();
            }
        }

        #endregion Services

        #region Localization

        /// <summary>
        /// Each Str property below has the same form and returns whatever GetUiText gives when
        /// called from that property.
        /// </summary>
        public string StrSubject
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrContent
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrEmail
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrSubmit
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrSubmitting
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrPlsAddAttachment
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrContact
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrAttachCountExceed
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrAttachLengthExceed
        {
            get
            {
                return GetUiText();
            }
        }

        public string StrAttachmentInList
        {
            get
            {
                return GetUiText();
            }
        }

        #endregion Localization
    }
}
