/*
 * Declares the managed binding of a Java audio device interface; each member maps by Java name and
 * JNI signature to a Java method, and calls go through the named invoker type.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Tvo.Webrtc.Audio {
	[global::Android.Runtime.RegisterAttribute ("tvo/webrtc/audio/AudioDeviceModule", "", "Tvo.Webrtc.Audio.IAudioDeviceModuleInvoker")]
	public interface IAudioDeviceModule : Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{

		/// <summary>
		/// The getter maps to Java getNativeAudioDeviceModulePointer with signature "()J", which
		/// returns a Java long that fits C# long exactly.
		/// </summary>
		long NativeAudioDeviceModulePointer {
			[global::Android.Runtime.RegisterAttribute ("getNativeAudioDeviceModulePointer", "()J", "GetGetNativeAudioDeviceModulePointerHandler:Tvo.Webrtc.Audio.IAudioDeviceModuleInvoker, Twilio.Voice.Xamarin.Android")]
			get;
		}
		[global::Android.Runtime.RegisterAttribute ("release", "()V", "GetReleaseHandler:Tvo.Webrtc.Audio.IAudioDeviceModuleInvoker, Twilio.Voice.Xamarin.Android")]
		void Release ();

		/// <summary>
		/// Signature "(Z)V" takes one Java boolean and returns nothing, the same shape as
		/// SetSpeakerMute below.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setMicrophoneMute", "(Z)V", "GetSetMicrophoneMute_ZHandler:Tvo.Webrtc.Audio.IAudioDeviceModuleInvoker, Twilio.Voice.Xamarin.Android")]
		void SetMicrophoneMute (bool p0);

		[global::Android.Runtime.RegisterAttribute ("setSpeakerMute", "(Z)V", "GetSetSpeakerMute_ZHandler:Tvo.Webrtc.Audio.IAudioDeviceModuleInvoker, Twilio.Voice.Xamarin.Android")]
		void SetSpeakerMute (bool p0);

	}
}
