/*
 * Wraps a picked file for display in an observable list, showing only the file name without its
 * directory. Attach adds the entry to a collection and remembers that collection; a null
 * collection is ignored and the old one is kept. Dettach removes the entry from the remembered
 * collection and forgets it. Only the last collection attached is remembered.
 * RemoveFromParentCommand is created once, on first access, and calls Dettach.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using System.Windows.Input;

namespace MivoVik.Core.DataModel
{
    public class AttachmentEntry : MvxNotifyPropertyChanged
    {
        string name;
        ICommand removeFromParentCommand;

        public AttachmentEntry(FileResult fileResult)
        {
            Name = Path.GetFileName(fileResult.FileName);
            FileResult = fileResult;
        }

        ObservableCollection<AttachmentEntry> parent;

        public void Attach(ObservableCollection<AttachmentEntry> parent)
        {
            if(parent != null)
            {
                this.parent = parent;
                parent.Add(this);
            }
        }

        public void Dettach()
        {
            parent?.Remove(this);
            parent = null;
        }

        public string Name { get => name; set => SetProperty(ref name, value); }
        public FileResult FileResult { get; private set; }
        public ICommand RemoveFromParentCommand
        {
            get
            {
                removeFromParentCommand = removeFromParentCommand ?? new MvxCommand(() =>
                {
                    Dettach();
                });
                return removeFromParentCommand;
            }
        }

        public string FullPath => FileResult.FullPath;
    }
}
