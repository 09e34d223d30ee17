/*
 * Tests the app's voice registration and call screen against a local HTTP listener that answers
 * with whatever token the test last set. The constructor picks a free loopback port, starts the
 * listener with Serve answering its requests, and points VoiceHost at it. Dispose closes the
 * listener and resets the shared statics. Setup runs the app's voice setup and reports whether
 * Voice raised success or failure, and CallScreen shows a call view model with fixed parameters.
 * The answering task lets a test hold back the token reply until it is ready.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MivoVik.Core;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using Twilio.Voice.Xamarin;
using Xunit;

namespace MivoVik.Tests
{
    /// <summary>
    /// Voice registration and the call screen, with the voice token served from a listener on
    /// 127.0.0.1 in place of the backend's voice host.
    /// </summary>
    public class VoiceTests : IDisposable
    {
        const string Failed = "Failed to make a call. Please try again later.";
        readonly HttpListener tokenHost = new HttpListener();
        string token;
        Task answering = Task.CompletedTask;

        public VoiceTests()
        {
            TestApp.Start();
            Xamarin.Forms.Headless.HeadlessPlatform.Init();
            // Binding a TcpListener to port 0 makes the OS assign a free port. The listener is
            // stopped again so that HttpListener can take the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var root = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            tokenHost.Prefixes.Add(root + "/");
            tokenHost.Start();
            // Serve runs in the background without being awaited, and it keeps looping until the
            // listener closes.
            Serve();
            AppConstants.ServicePaths.VoiceHost = root;
        }

        public void Dispose()
        {
            // Closing makes the pending GetContextAsync throw, which ends Serve. VoiceHost and
            // ServiceReachable are static, so they are reset for the next test.
            tokenHost.Close();
            AppConstants.ServicePaths.VoiceHost = "https://voice-host.example";
            Com.Twilio.Voice.Voice.ServiceReachable = true;
        }

        async void Serve()
        {
            while (tokenHost.IsListening)
            {
                HttpListenerContext context;
                try { context = await tokenHost.GetContextAsync(); } catch (Exception) { return; }
                // Every reply first waits for answering, so a test can hold the token back by
                // setting an unfinished task. A null token is sent as an empty body.
                await answering;
                var body = Encoding.UTF8.GetBytes(token ?? "");
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        /// <summary>Runs the app's voice setup with the given token and waits for its outcome.</summary>
        async Task<bool> Setup(string voiceToken)
        {
            token = voiceToken;
            bool? registered = null;
            // The handlers are attached before SetupTwilio so that neither outcome can be missed.
            // They are removed afterwards so that later setups do not report through this call.
            EventHandler<RegisterSucceedEventArgs> succeeded = (s, e) => registered = true;
            EventHandler<RegisterFailureEventArgs> failed = (s, e) => registered = false;
            Voice.RegisterSucceeded += succeeded;
            Voice.RegisterFailed += failed;
            App.SetupTwilio();
            await TestApp.Until(() => registered != null);
            Voice.RegisterSucceeded -= succeeded;
            Voice.RegisterFailed -= failed;
            return registered.Value;
        }

        static Task<CallViewModel> CallScreen() => TestApp.Show<CallViewModel, VoiceCallParameters>(
            new VoiceCallParameters { SerialId = "S1", CallerPhoneNumber = "5550100", CallReason = "Service" });

        [Fact]
        public async Task SetupRegistersWithTheBackendsToken()
        {
            Assert.True(await Setup("token-1"));
            Assert.True(App.IsTwilioRegistered);
            Assert.Equal("token-1", App.TwilioAccessToken);
        }

        [Fact]
        public async Task AnEmptyTokenEndsInRegisterFailed()
        {
            Assert.False(await Setup(""));
            Assert.False(App.IsTwilioRegistered);
        }

        [Fact]
        public async Task TheCallScreenRegistersDialsMutesSwitchesToTheSpeakerAndHangsUp()
        {
            // unregistered, so the screen registers first and dials with the token that stored;
            // a screen whose registration failed does not dial when a later one succeeds
            await Setup("");
            var failed = await CallScreen();
            await TestApp.Until(() => failed.StatusText == Failed);
            // The next token is set and its delivery held back, so the second screen waits on its
            // token request until the status handler below is attached. SetResult then lets the
            // screen register and dial.
            token = "token-2";
            var backend = new TaskCompletionSource();
            answering = backend.Task;
            var call = await CallScreen();
            var statuses = new List<string> { call.StatusText };
            // The lock keeps appends from overlapping if notifications arrive on different
            // threads.
            call.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(call.StatusText)) lock (statuses) statuses.Add(call.StatusText); };
            backend.SetResult();

            // A status beginning "00:00:" means the call timer is running. The first three
            // statuses must be the waiting, calling and connected texts, in that order.
            await TestApp.Until(() => statuses.Exists(status => status.StartsWith("00:00:")));
            Assert.Equal(new[] { "Please wait...", "Calling...", "Connected" }, statuses.GetRange(0, 3));
            Assert.Equal("token-2", App.TwilioAccessToken);

            // Mute and speaker each start off, and one toggle turns each of them on.
            call.MuteCommand.Execute(null);
            call.ToggleSpeakerCommand.Execute(null);
            Assert.True(call.IsMuted);
            Assert.True(call.IsSpeakerOn);

            // Hanging up closes the screen, and "Disconnected" must have been shown on the way.
            // The earlier failed screen still shows its failure text, so it never dialled.
            call.CancelCallCommand.Execute(null);
            await TestApp.Until(() => !TestApp.Presenter.Shown.Contains(call));
            Assert.Contains("Disconnected", statuses);
            Assert.Equal(Failed, failed.StatusText);
        }

        [Fact]
        public async Task AConnectFailureShowsTheFailureText()
        {
            // Registration succeeds first. The voice service is then made unreachable, so only the
            // connect step fails.
            Assert.True(await Setup("token-3"));
            Com.Twilio.Voice.Voice.ServiceReachable = false;

            var call = await CallScreen();

            // The failure text appears first, and the screen then closes itself.
            await TestApp.Until(() => call.StatusText == Failed);
            await TestApp.Until(() => !TestApp.Presenter.Shown.Contains(call));
        }
    }
}
