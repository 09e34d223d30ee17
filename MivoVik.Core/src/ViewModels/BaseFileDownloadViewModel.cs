/*
 * Base view model for a screen that lists downloadable resource files. It fetches the full file
 * list, narrows it by the subclass's FileType and by the compressor type and language given to
 * Prepare, and starts each file's download. Prepare must run before the view appears, because the
 * filters read the stored parameter. Once Files is built, each file's property changes are
 * watched, so the open command re-checks its rule (Status COMPLETED) whenever a Status changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using NLog;
using Plugin.DownloadManager.Abstractions;
using MivoVik.Core.DataModel;
using MivoVik.Core.Localizations;
using MivoVik.Core.Services;
namespace MivoVik.Core.ViewModels
{
    public abstract class BaseFileDownloadViewModel : BaseViewModel<BaseFileDownloadViewModel.FileFilterParameters>
    {
        #region View-Model's Properties

        private ObservableCollection<ResourceFile> files;
        public ObservableCollection<ResourceFile> Files { get => files; private set => SetProperty(ref files, value); }
        /// <summary>
        /// Created on first access and cached in reloadFilesCommand.
        /// </summary>
        public MvxAsyncCommand ReloadFilesCommand => reloadFilesCommand ?? (reloadFilesCommand = new MvxAsyncCommand(ReloadFiles));

        #endregion

        #region Class fields

        private MvxAsyncCommand reloadFilesCommand;
        private MvxAsyncCommand<ResourceFile> openFileCommand;
        /// <summary>
        /// Holds the filter values from navigation. It is null until Prepare runs, and
        /// StartDownload reads its fields without a null check.
        /// </summary>
        private FileFilterParameters _parameter;

        /// <summary>
        /// This list is for internal file filtering use.
        /// </summary>
        private List<ResourceFile> filesToLoad;

        #endregion

        #region Constructors

        public BaseFileDownloadViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region IMvxViewModel overrides

        /// <summary>
        /// Stores the filter for later use; its ToString override formats the debug log line.
        /// </summary>
        public override void Prepare(FileFilterParameters parameter)
        {
            _parameter = parameter;
            Logger.Debug($"{this._parameter}");
        }
        #endregion

        #region Class methods

        /// <summary>
        /// Fetches the list behind a loading dialog. A null result stops here, while an empty list
        /// still rebuilds Files as an empty collection.
        /// </summary>
        private async Task ReloadFiles()
        {
            UserDialogs.ShowLoading(StrLoading);
            filesToLoad = await RemoteFileService.RetriveAllFiles(true);
            UserDialogs.HideLoading();
            if (filesToLoad == null) return;

            // Not awaited, but StartDownload contains no await, so it runs to the end before
            // ReloadFiles returns.
            StartDownload();
        }

        /// <summary>
        /// Filters are applied in order, and each step replaces filesToLoad with a narrower list.
        /// </summary>
        private async Task StartDownload()
        {
            if (!string.IsNullOrEmpty(this.FileType))
            {
                filesToLoad = filesToLoad.Where(f => f.FileType == this.FileType).ToList();
            }

            if (!string.IsNullOrEmpty(_parameter.CompressorType))
            {
                // Compressor types match without regard to case.
                filesToLoad = filesToLoad.Where(f => f.CompressorType.Equals(_parameter.CompressorType, StringComparison.OrdinalIgnoreCase)).ToList();
            }

            if (!string.IsNullOrEmpty(_parameter.Language))
            {
                // Language "en" keeps only names containing "_EN.", such as "Manual_EN.pdf". This
                // match is case-sensitive on the file name.
                filesToLoad = filesToLoad.Where(f => f.FileName.Contains("_" + _parameter.Language.ToUpper() + ".")).ToList();
            }

            // A new collection sorted by file name replaces Files, which raises property change
            // for the binding.
            Files = new ObservableCollection<ResourceFile>(filesToLoad.OrderBy(f => f.FileName));

            // The collection handler sees later changes; the items added initially get the item
            // handler here.
            Files.CollectionChanged += Files_CollectionChanged;
            foreach (var item in Files)
            {
                item.PropertyChanged += item_PropertyChanged;
                // Each download is queued on the thread pool and not awaited, so downloads run
                // alongside each other and the UI.
                Task.Run(item.Start);
            }
        }

        #endregion

        #region IViewModel implementations

        public override async void ViewAppeared()
        {
            base.ViewAppeared();
            // The first fetch runs without the loading dialog.
            filesToLoad = await RemoteFileService.RetriveAllFiles(true);
            if (filesToLoad == null || filesToLoad.Count == 0)
            {
                // A failed or empty result goes through ReloadFiles, which fetches again behind a
                // loading dialog and stops quietly on a second failure.
                ReloadFiles();
            }
            else
            {
                StartDownload();
            }

        }

        #endregion

        #region Screen Events
        /// <summary>
        /// Keeps item subscriptions in step with the collection: removed items lose the handler and
        /// added items gain it.
        /// </summary>
        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                    item.PropertyChanged -= item_PropertyChanged;
            }
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                    item.PropertyChanged += item_PropertyChanged;
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Status change re-evaluates the open command. openFileCommand stays null until
            // OpenFileCommand is first read, so changes before that are skipped.
            if (e.PropertyName == nameof(ResourceFile.Status)) openFileCommand?.RaiseCanExecuteChanged();
        }

        #endregion

        #region Download Action Buttons

        /// <summary>
        /// Set by each subclass; a null or empty value turns off the file-type filter.
        /// </summary>
        public abstract string FileType { get; }

        /// <summary>
        /// Action menu button With selected file path.
        /// </summary>
        public ICommand OpenFileCommand => openFileCommand ??= new MvxAsyncCommand<ResourceFile>(
            rf => OpenFile(rf),
            rf => rf.Status == DownloadFileStatus.COMPLETED);

        /// <summary>
        /// Passes the file's LocalPath to the media service; the command's can-execute check limits
        /// this to files whose Status is COMPLETED.
        /// </summary>
        private async Task OpenFile(ResourceFile rf)
        {
            this.MediaService.OpenFile(rf.LocalPath);
        }

        #endregion

        /// <summary>
        /// Both services are resolved from the container on every property read rather than stored.
        /// </summary>
        public IRemoteFileService RemoteFileService => Mvx.IoCProvider.Resolve<IRemoteFileService>();
        public IMediaService MediaService => Mvx.IoCProvider.Resolve<IMediaService>();
        /// <summary>
        /// Navigation parameter, in which a null or empty field turns off its filter.
        /// </summary>
        public class FileFilterParameters
        {
            public string CompressorType;
            public string Language;

            public override string ToString()
            {
                return $"CompressorType: {this.CompressorType}, Language: {this.Language}";
            }
        }
    }
}
