/*
 * Test harness that starts the app the way the platform does. Fresh gives each test a new
 * temporary app folder through MIVOVIK_HOME, a new container holding the crypto service, and a
 * fresh dialog host. Start calls Fresh, registers navigation, a recording presenter, reachability
 * and the test platform services, and then runs App.Initialize. Show navigates and returns the
 * view model the presenter recorded last, and Until polls a condition against a deadline. The
 * assembly attribute turns off parallel test runs because the container is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MivoVik.Core;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Network.Reachability;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xunit;

// the app's container is static, as on the phone
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivoVik.Tests
{
    /// <summary>
    /// Starts the app as the platform does, with test-side platform classes, dialog answers and a
    /// presenter that records the screens.
    /// </summary>
    public static class TestApp
    {
        /// <summary>
        /// Replaced on every Fresh, together with UserDialogs.Host, so queued answers never leak
        /// into the next test.
        /// </summary>
        public static TestDialogs Dialogs { get; private set; }
        public static TestPresenter Presenter { get; private set; }
        public static IMvxNavigationService Navigation => Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        /// <summary>A fresh container and app folder, with the services the core resolves on its own.</summary>
        public static void Fresh()
        {
            // A new temporary subdirectory on each call, so each test starts with an empty app
            // folder.
            Environment.SetEnvironmentVariable("MIVOVIK_HOME", Directory.CreateTempSubdirectory("mivovik").FullName);
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<ICryptoService>(new CryptoService());
            UserDialogs.Host = Dialogs = new TestDialogs();
        }

        /// <summary>
        /// The services are registered before App.Initialize, so the app can resolve them while it
        /// initialises.
        /// </summary>
        public static void Start(params DeviceInfo[] devices)
        {
            Fresh();
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Presenter = new TestPresenter());
            Mvx.IoCProvider.RegisterSingleton<IMvxReachability>(new MvxReachability());
            Mvx.IoCProvider.RegisterSingleton<IHardwareService>(new TestHardwareService(devices));
            Mvx.IoCProvider.RegisterSingleton<IMediaService>(new TestMediaService());
            // Built on first resolve, which is when its IProxyService and ILocalDataService
            // constructor arguments are taken from the container.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISoftwareUpdateService, TestSoftwareUpdateService>();
            Mvx.IoCProvider.RegisterSingleton<IUserService>(new TestUserService());
            new App().Initialize();
        }

        public static async Task<T> Show<T>() where T : IMvxViewModel
        {
            await Navigation.Navigate<T>();
            // The view model shown last. If the presenter has recorded nothing, indexing with ^1
            // throws.
            return (T)Presenter.Shown[^1];
        }

        public static async Task<T> Show<T, TParameter>(TParameter parameter) where T : IMvxViewModel<TParameter>
        {
            await Navigation.Navigate<T, TParameter>(parameter);
            return (T)Presenter.Shown[^1];
        }

        public static async Task Until(Func<bool> condition, int seconds = 30)
        {
            // The condition is checked first, then the deadline is asserted, then the loop waits
            // 20 ms. With the default 30 seconds that gives about 1500 polls before it fails with
            // "timed out".
            for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(20))
            {
                Assert.True(DateTime.Now < end, "timed out");
            }
        }
    }

    /// <summary>
    /// Records each view model it is asked to show, oldest first, and runs the appearing and
    /// disappearing callbacks a platform view would trigger.
    /// </summary>
    public class TestPresenter : IMvxViewPresenter
    {
        public List<IMvxViewModel> Shown { get; } = new List<IMvxViewModel>();

        public Task<bool> Show(IMvxViewModel viewModel)
        {
            Shown.Add(viewModel);
            // Appearing and then appeared, in the same order as when a real view comes on screen.
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            viewModel.ViewDisappearing();
            viewModel.ViewDisappeared();
            // Returns false when the view model had not been recorded as shown.
            return Task.FromResult(Shown.Remove(viewModel));
        }
    }

    /// <summary>Answers dialogs from queues the test fills, and records what was shown.</summary>
    public class TestDialogs : IDialogHost
    {
        /// <summary>
        /// ActionSheet takes the next queued choice. When the queue is empty it answers with the
        /// cancel text.
        /// </summary>
        public Queue<string> Choices { get; } = new Queue<string>();
        /// <summary>
        /// Prompt dequeues without checking, so a test that triggers a prompt must queue an answer
        /// first or the Dequeue throws.
        /// </summary>
        public Queue<PromptResult> Prompts { get; } = new Queue<PromptResult>();
        public List<string> Shown { get; } = new List<string>();

        public Task Alert(AlertConfig config) { Shown.Add(config.Message); return Task.CompletedTask; }
        /// <summary>
        /// Confirm always answers yes and records the message.
        /// </summary>
        public Task<bool> Confirm(ConfirmConfig config) { Shown.Add(config.Message); return Task.FromResult(true); }
        public Task<string> ActionSheet(string title, string cancel, string destructive, string[] buttons) =>
            Task.FromResult(Choices.Count > 0 ? Choices.Dequeue() : cancel);
        public Task<PromptResult> Prompt(string message, string title, string okText, string cancelText, string placeholder, InputType inputType) =>
            Task.FromResult(Prompts.Dequeue());
        /// <summary>
        /// Toasts are only recorded, and no dismiss handle is returned.
        /// </summary>
        public IDisposable Toast(string message, TimeSpan? duration) { Shown.Add(message); return null; }
        /// <summary>Each loading dialog shown (true) and hidden (false).</summary>
        public List<bool> Loading { get; } = new List<bool>();
        /// <summary>
        /// Locked so that progress calls from different threads don't interleave on the list.
        /// </summary>
        public void Progress(ProgressDialog dialog) { lock (Loading) Loading.Add(dialog.IsShowing); }
    }

    public class TestHardwareService : HardwareService
    {
        readonly DeviceInfo[] devices;
        /// <summary>
        /// The device list is fixed at construction and returned by every device query.
        /// </summary>
        public TestHardwareService(DeviceInfo[] devices) => this.devices = devices;
        /// <summary>
        /// Reports the serial port as present whatever the host has.
        /// </summary>
        public override bool SerialPortAvaliable => true;
        public override Task<DeviceInfo[]> GetAvaliableDevicesAsync() => Task.FromResult(devices);
    }

    public class TestMediaService : MediaService
    {
        /// <summary>
        /// Checks the real file system, so files the app writes under the temporary app folder are
        /// found.
        /// </summary>
        public override bool FileExists(string path) => File.Exists(path);
        public string Opened { get; private set; }
        /// <summary>
        /// Records the path rather than opening anything.
        /// </summary>
        public override Task OpenFile(string path) { Opened = path; return Task.CompletedTask; }
    }

    public class TestUserService : UserService
    {
        /// <summary>
        /// Always answers that no user email is available.
        /// </summary>
        public override Task<string> ObtainUserEmail() => Task.FromResult<string>(null);
    }

    public class TestSoftwareUpdateService : SoftwareUpdateService
    {
        public TestSoftwareUpdateService(IProxyService proxyService, ILocalDataService localDataService) : base(proxyService, localDataService) { }
        public UpdateInfo Offered { get; private set; }
        /// <summary>
        /// Records the offered update instead of installing it, so tests can check what was
        /// offered.
        /// </summary>
        public override void UpdateProduct(UpdateInfo updateInfo) => Offered = updateInfo;
    }
}
