/*
 * Carries one device-change notification: the devices available at that moment and the one now
 * selected, both assigned only by the constructor.
 */
using System.Collections.Generic;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class AudioDeviceChangedEventArgs
    {
        public IReadOnlyList<AudioDevice> AudioDevices { get; private set; }
        public AudioDevice SelectedAudioDevice { get; private set; }

        public AudioDeviceChangedEventArgs(IReadOnlyList<AudioDevice> audioDevices, AudioDevice selectedAudioDevice)
        {
            AudioDevices = audioDevices;
            SelectedAudioDevice = selectedAudioDevice;
        }
    }
}
