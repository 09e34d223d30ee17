// Stands in for the Android system that runs the app: creates the launcher activity and calls OnCreate, shows the screen as text, and takes the user's taps, typing and answers as lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Dorvifen.Board;
using InverterSimulator;
using Java.Interop;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using static System.StringComparison;

namespace AndroidHost
{
    public static class Program
    {
        static readonly Queue<(string Text, TaskCompletionSource<string> Answer)> questions = new();
        static readonly List<ProgressDialog> progress = new();
        static string printed = "";
        static volatile bool idle = true;

        // The simulated inverters of the data file named first (or by MIVOVIK_DRIVES; drives.json by default) on the
        // board's lines, bonded Bluetooth devices and BLE peripherals; then the launcher activity.
        public static void Main(string[] args)
        {
            // A phone always has a language: en-US where this machine's culture is the invariant one (LANG=C).
            if (CultureInfo.CurrentCulture.Name == "")
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            var board = new CyviRixJava();
            Simulation.Wire(Simulation.Load(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("MIVOVIK_DRIVES")).Values, board.Attach);
            JniType.Register("com/dorvifen/sdk/CyviRix", () => board);
            UserDialogs.Host = new ConsoleDialogs();
            FilePicker.Host = async what => await Ask(what + ": a path (empty to cancel)") is { Length: > 0 } path ? path : null;
            // The replacement backend on a fixed port (the app keeps the URLs of the file list it was
            // given), its state beside the app's data; the app's service, web and voice hosts point at it.
            var backend = new MivoVik.Backend.BackendServer(statePath: System.IO.Path.Combine(FileSystem.AppDataDirectory, "backend.json"));
            backend.Start(5080);
            MivoVik.Core.Services.AppConstants.ServicePaths.ServiceHost = MivoVik.Core.Services.AppConstants.ServicePaths.WebHost =
                MivoVik.Core.Services.AppConstants.ServicePaths.VoiceHost = backend.BaseUrl;
            MivoVik.Core.Services.AppConstants.ServicePaths.StatusHost = new Uri(backend.BaseUrl).Host;

            var launcher = Assembly.Load("MivoVik.Forms.Droid").GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // Only OnCreate runs here. Android would go on to call OnStart and OnResume on the
            // launcher activity, but this host never does, so code in those callbacks does not
            // run.
            new Instrumentation().CallActivityOnCreate((Activity)Activator.CreateInstance(launcher), null);
            SpinWait.SpinUntil(() => Screen.Top() != null, 30000);
            Thread.Sleep(500);
            Print(true);
            new Thread(Watch) { IsBackground = true }.Start();

            for (string line; (line = Console.ReadLine()) != null; idle = true)
            {
                idle = false;
                try
                {
                    (string, TaskCompletionSource<string> Answer) question;
                    lock (questions)
                        questions.TryDequeue(out question);
                    if (question.Answer != null)
                        question.Answer.SetResult(line.Trim());
                    else
                        Run(line.Trim().Split(' ', 2));
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e.InnerException ?? e).Message);
                }
                Thread.Sleep(500);
                Print(true);
            }
            Environment.Exit(0);
        }

        static void Run(string[] words)
        {
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var screen = new Screen();
            var field = screen.Fields.Keys.Where(k => (rest + " ").StartsWith(k + " ", OrdinalIgnoreCase)).MaxBy(k => k.Length);
            if (words[0] == "tap" && screen.Taps.TryGetValue(rest, out var tap))
                tap();
            else if (words[0] == "type" && field != null)
                screen.Fields[field](rest.Substring(field.Length).Trim());
            else if (words[0] == "back")
                Back();
            else if (words[0] == "go")
                Go(rest.Split(' ', 2));
            else if (words[0] == "quit")
                Environment.Exit(0);
            else
                Console.WriteLine("! tap <text>, type <field> <text>, back, go <ViewModel> [parameter], quit");
        }

        // Android's back key: closes the top popup, else the top screen; on the first screen it leaves the app.
        static void Back()
        {
            var navigation = (Application.Current?.MainPage as NavigationPage)?.Navigation;
            // Ending the process differs from Android. There, back on the root activity finishes
            // the activity or sends its task to the background, and the process may live on;
            // OnPause, OnStop and OnDestroy are not called here before the exit.
            if (PopupHost.Shown.LastOrDefault() is BasePopup popup)
                popup.LightDismiss();
            else if (navigation != null && navigation.ModalStack.Count + navigation.NavigationStack.Count > 1)
                Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close((IMvxViewModel)Screen.Top().BindingContext);
            else
                Environment.Exit(0);
        }

        // Opens the screen of the core's view model of that name; a parameter is text for a string, else JSON.
        static void Go(string[] words)
        {
            var type = typeof(MivoVik.Core.App).Assembly.GetType("MivoVik.Core.ViewModels." + words[0], true, true);
            var parameter = type.GetInterface("IMvxViewModel`1").GetGenericArguments()[0];
            var text = words.Length > 1 ? words[1] : parameter.IsValueType ? "0" : "{}";
            var types = parameter == typeof(object) ? new[] { type } : new[] { type, parameter };
            var args = types.Skip(1).Select(p => p == typeof(string) ? text : JsonConvert.DeserializeObject(text, p)).ToArray();
            typeof(IMvxNavigationService).GetMethods().Single(m => m.Name == "Navigate" && m.GetGenericArguments().Length == types.Length)
                .MakeGenericMethod(types).Invoke(Mvx.IoCProvider.Resolve<IMvxNavigationService>(), args);
        }

        static Task<string> Ask(string text)
        {
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (questions)
                questions.Enqueue((text, answer));
            return answer.Task;
        }

        // Between inputs, prints the settled screen after a change other than in numbers (live readings).
        static void Watch()
        {
            for (; ; Thread.Sleep(200))
            {
                try
                {
                    if (idle && Regex.Replace(new Screen().ToString(), @"\d", "") != Regex.Replace(printed, @"\d", ""))
                    {
                        Thread.Sleep(300);
                        Print(false);
                    }
                }
                catch (Exception)
                {
                    // changed while read: read again
                }
            }
        }

        static void Print(bool always)
        {
            lock (progress)
            {
                var text = new Screen().ToString();
                if (always || text != printed)
                    Console.Write(text);
                printed = text;
            }
        }

        // The screen as text, and what tapping or typing into each thing on it does.
        class Screen
        {
            readonly StringBuilder text = new();
            public readonly Dictionary<string, Action> Taps = new(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<string, Action<string>> Fields = new(StringComparer.OrdinalIgnoreCase);
            string label = "";
            int labelAt, labelEnd = -1;

            public Screen()
            {
                if (Top() is Page page)
                {
                    text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
                    foreach (var item in page.ToolbarItems)
                        Button("", item.Text ?? (item.IconImageSource as FileImageSource)?.File, item.IsEnabled, ((IMenuItemController)item).Activate);
                    Walk(page, "", false);
                }
                foreach (var popup in PopupHost.Shown)
                {
                    // the page under a popup takes no taps
                    Taps.Clear();
                    Fields.Clear();
                    text.AppendLine("-- popup --");
                    Walk(popup.Content, "", false);
                }
                lock (progress)
                    foreach (var dialog in progress)
                        text.AppendLine($"... {dialog.Title}" + (dialog.IsDeterministic ? $" {dialog.PercentComplete}%" : ""));
                lock (questions)
                    if (questions.TryPeek(out var question))
                        text.AppendLine("? " + question.Text);
            }

            public static Page Top() =>
                Application.Current?.MainPage is NavigationPage navigationPage
                    ? navigationPage.Navigation.ModalStack.LastOrDefault() ?? navigationPage.CurrentPage
                    : Application.Current?.MainPage;

            public override string ToString() => text.ToString();

            void Button(string indent, string name, bool enabled, Action tap) =>
                text.AppendLine($"{indent}[ {Tappable(string.IsNullOrEmpty(name) ? "image" : name, enabled ? tap : () => { })} ]" + (enabled ? "" : " (disabled)"));

            // A name that no other tappable thing on the screen has: the text, numbered from its second one on.
            string Tappable(string name, Action tap)
            {
                var unique = name;
                for (var i = 2; Taps.ContainsKey(unique); i++)
                    unique = $"{name} {i}";
                Taps.Add(unique, tap);
                return unique;
            }

            // Without a name of its own, a field or switch takes the label before it (printed with it only).
            void Field(string indent, string name, string value, Action<string> type, Action tap = null)
            {
                if (string.IsNullOrEmpty(name) && text.Length == labelEnd)
                    text.Length = labelAt;
                name = string.IsNullOrEmpty(name) ? label : name;
                if (tap != null)
                    name = Tappable(name, tap);
                text.AppendLine($"{indent}{name}: {value}");
                if (type != null)
                    Fields.TryAdd(name, type);
            }

            void Walk(Element element, string indent, bool inItem)
            {
                if (Hidden(element))
                    return;
                switch (element)
                {
                    case Label l:
                        label = Text(l) ?? "";
                        var tap = l.GestureRecognizers.Concat(l.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers) ?? new IGestureRecognizer[0])
                            .OfType<TapGestureRecognizer>().FirstOrDefault();
                        labelAt = text.Length;
                        var name = tap == null ? label : Tappable(label, () => tap.SendTapped(l));
                        if (!inItem && !string.IsNullOrEmpty(label))
                            text.AppendLine(indent + name + (tap == null ? "" : " (tap)"));
                        labelEnd = text.Length;
                        return;
                    case Xamarin.Forms.Button b:
                        Button(indent, b.Text, b.IsEnabled, ((IButtonController)b).SendClicked);
                        return;
                    case ImageButton b:
                        Button(indent, b.CommandParameter?.ToString(), b.IsEnabled, ((IButtonController)b).SendClicked);
                        return;
                    case InputView input:
                        // Typing sets Text in one step. TextChanged follows from the property
                        // change, but no Focused, Unfocused or Completed event fires, unlike when
                        // a user types on a device.
                        Field(indent, input.Placeholder, $"[{input.Text}]", value => input.Text = value);
                        return;
                    case Switch s:
                        Field(indent, null, s.IsToggled ? "(on)" : "(off)", null, () => s.IsToggled = !s.IsToggled);
                        return;
                    case Picker p:
                        Field(indent, p.Title, $"[{(p.SelectedIndex < 0 ? "" : p.Items[p.SelectedIndex])}] of {string.Join(" | ", p.Items)}",
                            value => p.SelectedIndex = p.Items.IndexOf(p.Items.FirstOrDefault(i => i.Equals(value, OrdinalIgnoreCase))));
                        return;
                    case MivoVik.Forms.UI.Controls.LMGaugeView gauge:
                        text.AppendLine($"{indent}({gauge.Value.ToString(gauge.DecimalFormat ? "0.0" : "0")} {gauge.UnitOfMeasurement})");
                        return;
                    case WebView web:
                        text.AppendLine($"{indent}<web page {(web.Source as UrlWebViewSource)?.Url}>");
                        return;
                    case ListView list:
                        Rows(list, list.TemplatedItems, indent, -1);
                        return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child, indent, inItem);
            }

            // A list's rows; a grouped list's group headers, each with its group's rows under it.
            void Rows(ListView list, ITemplatedItemsList<Cell> cells, string indent, int group)
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    var (cell, index) = (cells[i], i);
                    var item = (cell as TextCell)?.Text ?? string.Join(" ", Labels((cell as ViewCell)?.View));
                    if (list.IsGroupingEnabled && group < 0)
                    {
                        text.AppendLine($"{indent}{item}:");
                        Rows(list, cells.GetGroup(i), indent + "  ", i);
                        continue;
                    }
                    item = Tappable(item, group < 0 ? () => list.NotifyRowTapped(index, cell) : () => list.NotifyRowTapped(group, index, cell));
                    text.AppendLine($"{indent}{(Equals(cell.BindingContext, list.SelectedItem) ? "*" : "-")} {item}");
                    Walk((cell as ViewCell)?.View, indent + "  ", true);
                }
            }

            static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

            static bool Hidden(Element element) => element == null || element is VisualElement visual && !visual.IsVisible;

            static IEnumerable<string> Labels(Element element) =>
                Hidden(element) ? new string[0]
                    : element is Label l ? new[] { Text(l) }
                    : ((IElementController)element).LogicalChildren.ToList().SelectMany(Labels);
        }

        // Dialogs asked on the console: the next line answers the first one.
        class ConsoleDialogs : IDialogHost
        {
            static Task<string> Ask(params string[] parts) => Program.Ask(string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p))));

            public Task Alert(AlertConfig config) => Ask(config.Title, config.Message, $"[{config.OkText}]");

            public async Task<bool> Confirm(ConfirmConfig config) =>
                await ActionSheet($"{config.Title} {config.Message}".Trim(), config.CancelText, null, new[] { config.OkText }) == config.OkText;

            // The choice the answer names, else cancel.
            public async Task<string> ActionSheet(string title, string cancel, string destructive, string[] buttons)
            {
                var choices = buttons.Append(destructive).Append(cancel).Where(c => c != null).ToArray();
                var answer = await Ask(title, $"[{string.Join(" / ", choices)}]");
                return choices.FirstOrDefault(c => c.Equals(answer, OrdinalIgnoreCase)) ?? cancel;
            }

            public async Task<PromptResult> Prompt(string message, string title, string okText, string cancelText, string placeholder, InputType inputType)
            {
                var answer = await Ask(title, message, placeholder, $"[text, or {cancelText}]");
                return answer.Equals(cancelText, OrdinalIgnoreCase) ? new PromptResult(false, null) : new PromptResult(true, answer);
            }

            public IDisposable Toast(string message, TimeSpan? duration)
            {
                Console.WriteLine("(toast) " + message);
                // This null passes on through UserDialogs.Toast, so callers get null where the
                // real library would give a disposable.
                return null;
            }

            public void Progress(ProgressDialog dialog)
            {
                lock (progress)
                {
                    progress.Remove(dialog);
                    if (dialog.IsShowing)
                        progress.Add(dialog);
                }
            }
        }
    }
}
