/*
 * Wraps a native audio-switch device so callers can read its name, and NativeDevice hands that
 * same native object back when a device is selected.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class AudioDevice
    {
        #region public properties

        /// <summary>
        ///     Name of the audio device type
        /// </summary>
        public string Name => GetName();

        #endregion public properties

        #region private properties

        /// <summary>
        /// Set by the constructor and never reassigned, so every read of Name asks this one native
        /// device for its current name.
        /// </summary>
        private Com.Twilio.Audioswitch.AudioDevice _nativeDevice;

        #endregion private properties

        #region constructors

        public AudioDevice(Com.Twilio.Audioswitch.AudioDevice audioDevice)
        {
            _nativeDevice = audioDevice;
        }

        #endregion constructors

        #region private methods

        private string GetName()
        {
            return _nativeDevice.Name;
        }

        #endregion private methods

        #region public native properties

        public Com.Twilio.Audioswitch.AudioDevice NativeDevice => _nativeDevice;

        #endregion public native properties
    }
}
