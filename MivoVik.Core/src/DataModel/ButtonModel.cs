/*
 * Bindable description of a button: its label, its command and an optional parameter that defaults
 * to null. Each setter raises a change notification, so the values can change after construction.
 */
using MvvmCross.ViewModels;
using System.Windows.Input;

namespace MivoVik.Core.DataModel
{
    public class ButtonModel : MvxNotifyPropertyChanged
    {
        ICommand command;
        object commandParameter;
        string text;

        public ICommand Command { get => command; set => SetProperty(ref command, value); }
        public object CommandParameter { get => commandParameter; set => SetProperty(ref commandParameter, value); }
        public string Text { get => text; set => SetProperty(ref text, value); }

        public ButtonModel(string text, ICommand command, object commandParameter = null)
        {
            Text = text;
            Command = command;
            CommandParameter = commandParameter;
        }
    }
}
