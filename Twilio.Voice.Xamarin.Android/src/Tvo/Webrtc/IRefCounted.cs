/*
 * Binds a Java interface with two Java methods, retain and release, and calls them through the
 * named invoker type.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Tvo.Webrtc {
	[global::Android.Runtime.RegisterAttribute ("tvo/webrtc/RefCounted", "", "Tvo.Webrtc.IRefCountedInvoker")]
	public interface IRefCounted : Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{

		/// <summary>
		/// Signature "()V" takes no arguments and returns nothing, and Retain below has the same
		/// shape.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("release", "()V", "GetReleaseHandler:Tvo.Webrtc.IRefCountedInvoker, Twilio.Voice.Xamarin.Android")]
		void Release ();

		[global::Android.Runtime.RegisterAttribute ("retain", "()V", "GetRetainHandler:Tvo.Webrtc.IRefCountedInvoker, Twilio.Voice.Xamarin.Android")]
		void Retain ();

	}
}
