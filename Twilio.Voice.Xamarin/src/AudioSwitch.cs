/*
 * Wraps the native audio switch that tracks audio output devices. Start creates the native switch
 * and registers a listener whose callback converts the native device list and selection with
 * ToCommon and raises AudioDeviceChanged. Stop and Dispose tear the switch down. Activate,
 * Deactivate, SelectDevice and AvailableAudioDevices go straight to the one native instance held
 * in _nativeSwitch, so they depend on Start having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Twilio.Voice.Xamarin.Platforms.Android.Extensions;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class AudioSwitch : IDisposable
    {
        /// <summary>
        /// Adapts a C# callback to the two-argument Kotlin function interface that the native
        /// switch takes as its change listener.
        /// </summary>
        private class AudioDeviceChangeListener : Java.Lang.Object, Kotlin.Jvm.Functions.IFunction2
        {
            private readonly Action<IList<Com.Twilio.Audioswitch.AudioDevice>, Com.Twilio.Audioswitch.AudioDevice> callback;
            public AudioDeviceChangeListener(Action<IList<Com.Twilio.Audioswitch.AudioDevice>, Com.Twilio.Audioswitch.AudioDevice> callback)
            {
                this.callback = callback;
            }

            public Java.Lang.Object Invoke(Java.Lang.Object p0, Java.Lang.Object p1)
            {
                // The callback runs only when the first argument is a Java list and the second is
                // a non-null device. If either pattern fails, for example when there is no
                // selected device, no event is raised.
                if (p0 is Android.Runtime.JavaList audioDevicesList && p1 is Com.Twilio.Audioswitch.AudioDevice selectedDevice)
                {
                    // Copies the Java list into a new C# list, so the callback gets a managed list
                    // of native devices.
                    callback?.Invoke(new List<Com.Twilio.Audioswitch.AudioDevice>(audioDevicesList.Cast<Com.Twilio.Audioswitch.AudioDevice>()), selectedDevice);
                }
                return null!;
            }
        }

        #region private fields

        private Com.Twilio.Audioswitch.AudioSwitch _nativeSwitch = null!;

        #endregion private fields

        public event EventHandler<AudioDeviceChangedEventArgs>? AudioDeviceChanged;
        public IReadOnlyList<AudioDevice> AvailableAudioDevices => GetAvailableAudioDevices();

        #region public methods

        /// <summary>
        /// Each call builds a fresh native switch, stopping the previous one first.
        /// </summary>
        public void Start()
        {
            Stop();
            _nativeSwitch = new Com.Twilio.Audioswitch.AudioSwitch(Android.App.Application.Context);
            // Logging is switched on for every native switch that Start creates.
            _nativeSwitch.LoggingEnabled = true;
            // This lambda runs for each native change notification. It maps every device to the
            // wrapper type and raises the event with this switch as sender.
            _nativeSwitch.Start(new AudioDeviceChangeListener((audioDevices, selectedDevice) =>
            {
                var avaialbleDevices = new List<AudioDevice>();
                foreach (var device in audioDevices)
                {
                    avaialbleDevices.Add(device.ToCommon());
                }
                AudioDeviceChanged?.Invoke(this, new AudioDeviceChangedEventArgs(avaialbleDevices, selectedDevice.ToCommon()));
            }));
        }

        /// <summary>
        /// Stops and then disposes the native switch, once; after this, Activate, Deactivate,
        /// SelectDevice and AvailableAudioDevices need a new Start.
        /// </summary>
        public void Stop()
        {
            // The null-conditional calls make Stop do nothing before Start or after an earlier
            // Stop, which lets Start call it unconditionally.
            _nativeSwitch?.Stop();
            _nativeSwitch?.Dispose();
            _nativeSwitch = null!;
        }

        public void Activate()
        {
            _nativeSwitch.Activate();
        }

        public void Deactivate()
        {
            _nativeSwitch.Deactivate();
        }

        public void SelectDevice(AudioDevice device)
        {
            _nativeSwitch.SelectDevice(device.ToNative());
        }

        #endregion public methods

        #region private methods

        private IReadOnlyList<AudioDevice> GetAvailableAudioDevices()
        {
            var devices = new List<AudioDevice>();
            // Builds a new wrapper list on each read of AvailableAudioDevices, so two reads return
            // distinct lists and distinct wrapper objects.
            foreach (var device in _nativeSwitch.AvailableAudioDevices)
            {
                devices.Add(device.ToCommon());
            }
            return devices;
        }

        #endregion private methods

        #region IDisposable

        /// <summary>
        /// Dispose simply calls Stop, which does nothing once stopped or before Start.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        #endregion IDisposable
    }
}
