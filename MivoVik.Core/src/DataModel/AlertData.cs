/*
 * A title and message pair that raises change notifications through SetProperty, so bound views
 * update when either one changes after construction.
 */
using MvvmCross.ViewModels;

namespace MivoVik.Core.DataModel
{
    public class AlertData : MvxNotifyPropertyChanged
    {
        string title;
        string message;

        public AlertData(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get => title; set => SetProperty(ref title, value); }
        public string Message { get => message; set => SetProperty(ref message, value); }
    }
}
