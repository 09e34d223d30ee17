// Stands in for Acr.UserDialogs: each dialog is handed to UserDialogs.Host, which answers it.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum InputType { Default, DecimalNumber }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public AlertConfig SetTitle(string title) { Title = title; return this; }
        public AlertConfig SetMessage(string message) { Message = message; return this; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool AutoShow { get; set; } = true;
        public bool IsDeterministic { get; set; }
        public ProgressDialogConfig SetTitle(string title) { Title = title; return this; }
        public ProgressDialogConfig SetAutoShow(bool autoShow) { AutoShow = autoShow; return this; }
        public ProgressDialogConfig SetIsDeterministic(bool deterministic) { IsDeterministic = deterministic; return this; }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    /// <summary>What shows the dialogs and gives the user's answers (the console host, a test).</summary>
    public interface IDialogHost
    {
        Task Alert(AlertConfig config);
        Task<bool> Confirm(ConfirmConfig config);
        /// <summary>Returns the chosen button's text, or the cancel (or destructive) text.</summary>
        Task<string> ActionSheet(string title, string cancel, string destructive, string[] buttons);
        Task<PromptResult> Prompt(string message, string title, string okText, string cancelText, string placeholder, InputType inputType);
        IDisposable Toast(string message, TimeSpan? duration);
        /// <summary>Called when a loading or progress dialog is shown, changed or hidden.</summary>
        void Progress(ProgressDialog dialog);
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public class ProgressDialog : IProgressDialog
    {
        string title;
        int percent;

        public ProgressDialog(ProgressDialogConfig config)
        {
            title = config.Title;
            IsDeterministic = config.IsDeterministic;
            if (config.AutoShow) Show();
        }

        public bool IsDeterministic { get; }
        public bool IsShowing { get; private set; }
        public string Title { get => title; set { title = value; Changed(); } }
        public int PercentComplete { get => percent; set { percent = Math.Clamp(value, 0, 100); Changed(); } }
        public void Show() { IsShowing = true; Changed(); }
        public void Hide() { if (IsShowing) { IsShowing = false; UserDialogs.Host?.Progress(this); } }
        public void Dispose() => Hide();
        void Changed() { if (IsShowing) UserDialogs.Host?.Progress(this); }
    }

    public static class UserDialogs
    {
        /// <summary>Answers the dialogs; with none set, alerts, toasts and loading just return and questions answer as cancelled.</summary>
        public static IDialogHost Host { get; set; }
        public static IUserDialogs Instance { get; set; } = new Dialogs();

        class Dialogs : IUserDialogs
        {
            ProgressDialog loading;

            static Task<T> Ask<T>(Func<IDialogHost, Task<T>> ask, T cancelled, CancellationToken? token)
            {
                var host = Host;
                if (host == null) return Task.FromResult(cancelled);
                var answer = ask(host);
                return token.HasValue ? answer.WaitAsync(token.Value) : answer;
            }

            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
                AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "OK" }, cancelToken);

            public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) =>
                Ask(async h => { await h.Alert(config); return true; }, true, cancelToken);

            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
                ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "OK", CancelText = cancelText ?? "Cancel" }, cancelToken);

            public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) =>
                Ask(h => h.Confirm(config), false, cancelToken);

            public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
                Ask(h => h.ActionSheet(title, cancel, destructive, buttons ?? new string[0]), cancel, cancelToken);

            public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null) =>
                Ask(h => h.Prompt(message, title, okText ?? "OK", cancelText ?? "Cancel", placeholder, inputType), new PromptResult(false, null), cancelToken);

            public void ShowLoading(string title = null)
            {
                loading?.Hide();
                loading = new ProgressDialog(new ProgressDialogConfig { Title = title });
            }

            public void HideLoading()
            {
                loading?.Hide();
                loading = null;
            }

            /// <summary>
            /// This returns whatever the Host returns, and null when no Host is set; the real
            /// library's Toast gives a disposable that dismisses the shown toast.
            /// </summary>
            public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Host?.Toast(title, dismissTimer);

            public IProgressDialog Progress(ProgressDialogConfig config) => new ProgressDialog(config);
        }
    }
}
