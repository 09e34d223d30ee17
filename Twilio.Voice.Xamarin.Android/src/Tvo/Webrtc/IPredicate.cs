/*
 * Binds a Java predicate interface whose single Test call returns a boolean for a given Java
 * object.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Tvo.Webrtc {
	[global::Android.Runtime.RegisterAttribute ("tvo/webrtc/Predicate", "", "Tvo.Webrtc.IPredicateInvoker")]
	[global::Java.Interop.JavaTypeParametersAttribute (new string [] { "T" })]
	public interface IPredicate : Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{

		// T erases to java.lang.Object in the JNI signature, so any Java.Lang.Object can be passed
		// here.
		[global::Android.Runtime.RegisterAttribute ("test", "(Ljava/lang/Object;)Z", "GetTest_Ljava_lang_Object_Handler:Tvo.Webrtc.IPredicateInvoker, Twilio.Voice.Xamarin.Android")]
		bool Test (global::Java.Lang.Object p0);

	}
}
