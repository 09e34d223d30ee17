// Stands in for AudioSwitch (com.twilio.audioswitch): the phone's earpiece and speakerphone, one of them selected, routed while active.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Kotlin.Jvm.Functions;

namespace Com.Twilio.Audioswitch
{
    public class AudioDevice : Java.Lang.Object
    {
        public AudioDevice(string name) { Name = name; }

        public string Name { get; }
    }

    public class AudioSwitch : Java.Lang.Object
    {
        readonly List<AudioDevice> devices = new List<AudioDevice> { new AudioDevice("Earpiece"), new AudioDevice("Speakerphone") };
        IFunction2 listener;
        AudioDevice selected;
        bool active;

        public AudioSwitch(Context context) { }

        public bool LoggingEnabled { get; set; }

        public IList<AudioDevice> AvailableAudioDevices => devices.AsReadOnly();

        /// <summary>Selects the earpiece and tells the listener the devices and the selection, as on every change.</summary>
        public void Start(IFunction2 listener)
        {
            this.listener = listener;
            SelectDevice(devices[0]);
        }

        public void Stop()
        {
            Deactivate();
            listener = null;
        }

        public void Activate() => active = true;

        public void Deactivate() => active = false;

        public void SelectDevice(AudioDevice device)
        {
            if (!devices.Contains(device)) throw new ArgumentException("Not one of the available audio devices", nameof(device));
            selected = device;
            listener?.Invoke(new JavaList(devices), selected);
        }
    }
}
