/*
 * Declares C# bindings for Java interfaces in the com.twilio.voice package, so C# classes can
 * implement them and Java objects can be called through them. Each interface extends IJavaObject
 * and has a Register attribute that names its Java type and an invoker type. Each member's
 * Register attribute gives the Java method name, its JNI signature, and a connector written as
 * handler-method:invoker-type, assembly. The runtime links members to Java methods through these
 * strings, so if any of them stops matching the Java library, the binding fails at run time, not
 * at compile time.
 */
namespace Com.Twilio.Voice {

	/// <summary>
	/// The third argument names the invoker type the runtime uses to wrap a Java object that
	/// implements this interface as a C# object.
	/// </summary>
	[global::Android.Runtime.Register ("com/twilio/voice/AudioDeviceCapturer", "", "Com.Twilio.Voice.IAudioDeviceCapturerInvoker")]
	public interface IAudioDeviceCapturer : global::Android.Runtime.IJavaObject {
/// <summary>
/// A read-only property bound to the Java getter getCapturerFormat. The signature
/// "()Lcom/twilio/voice/AudioFormat;" means the getter takes no arguments and returns an
/// AudioFormat object.
/// </summary>
abstract global::Com.Twilio.Voice.AudioFormat CapturerFormat { [global::Android.Runtime.Register ("getCapturerFormat", "()Lcom/twilio/voice/AudioFormat;", "GetGetCapturerFormatHandler:Com.Twilio.Voice.IAudioDeviceCapturerInvoker, Twilio.Voice.Xamarin.Android")] get; }

		/// <summary>
		/// "()Z" marks a no-argument Java method that returns a boolean, which arrives in C# as
		/// bool.
		/// </summary>
		[global::Android.Runtime.Register ("onInitCapturer", "()Z", "GetOnInitCapturerHandler:Com.Twilio.Voice.IAudioDeviceCapturerInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnInitCapturer ();

		/// <summary>
		/// The parameter is nullable because a Java object reference can be null. The single L...;
		/// entry in the signature ties it to AudioDeviceContext.
		/// </summary>
		[global::Android.Runtime.Register ("onStartCapturing", "(Lcom/twilio/voice/AudioDeviceContext;)Z", "GetOnStartCapturing_Lcom_twilio_voice_AudioDeviceContext_Handler:Com.Twilio.Voice.IAudioDeviceCapturerInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnStartCapturing (global::Com.Twilio.Voice.AudioDeviceContext? p0);

		[global::Android.Runtime.Register ("onStopCapturing", "()Z", "GetOnStopCapturingHandler:Com.Twilio.Voice.IAudioDeviceCapturerInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnStopCapturing ();

	}

	/// <summary>
	/// Mirrors IAudioDeviceCapturer for rendering. It has a format getter and init, start and stop
	/// methods that each return a Java boolean, and start takes an AudioDeviceContext.
	/// </summary>
	[global::Android.Runtime.Register ("com/twilio/voice/AudioDeviceRenderer", "", "Com.Twilio.Voice.IAudioDeviceRendererInvoker")]
	public interface IAudioDeviceRenderer : global::Android.Runtime.IJavaObject {
abstract global::Com.Twilio.Voice.AudioFormat RendererFormat { [global::Android.Runtime.Register ("getRendererFormat", "()Lcom/twilio/voice/AudioFormat;", "GetGetRendererFormatHandler:Com.Twilio.Voice.IAudioDeviceRendererInvoker, Twilio.Voice.Xamarin.Android")] get; }

		[global::Android.Runtime.Register ("onInitRenderer", "()Z", "GetOnInitRendererHandler:Com.Twilio.Voice.IAudioDeviceRendererInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnInitRenderer ();

		[global::Android.Runtime.Register ("onStartRendering", "(Lcom/twilio/voice/AudioDeviceContext;)Z", "GetOnStartRendering_Lcom_twilio_voice_AudioDeviceContext_Handler:Com.Twilio.Voice.IAudioDeviceRendererInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnStartRendering (global::Com.Twilio.Voice.AudioDeviceContext? p0);

		[global::Android.Runtime.Register ("onStopRendering", "()Z", "GetOnStopRenderingHandler:Com.Twilio.Voice.IAudioDeviceRendererInvoker, Twilio.Voice.Xamarin.Android")]
		bool OnStopRendering ();

	}

	/// <summary>
	/// Both callbacks return void, marked "V" in their signatures. Java invokes them through the
	/// handlers named in each connector string.
	/// </summary>
	[global::Android.Runtime.Register ("com/twilio/voice/MessageListener", "", "Com.Twilio.Voice.IMessageListenerInvoker")]
	public interface IMessageListener : global::Android.Runtime.IJavaObject {

		[global::Android.Runtime.Register ("onCallInvite", "(Lcom/twilio/voice/CallInvite;)V", "GetOnCallInvite_Lcom_twilio_voice_CallInvite_Handler:Com.Twilio.Voice.IMessageListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnCallInvite (global::Com.Twilio.Voice.CallInvite? p0);

		/// <summary>
		/// The signature lists two object arguments in this order, so p0 is the CancelledCallInvite
		/// and p1 is the CallException. Reordering the C# parameters would no longer match the Java
		/// method.
		/// </summary>
		[global::Android.Runtime.Register ("onCancelledCallInvite", "(Lcom/twilio/voice/CancelledCallInvite;Lcom/twilio/voice/CallException;)V", "GetOnCancelledCallInvite_Lcom_twilio_voice_CancelledCallInvite_Lcom_twilio_voice_CallException_Handler:Com.Twilio.Voice.IMessageListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnCancelledCallInvite (global::Com.Twilio.Voice.CancelledCallInvite? p0, global::Com.Twilio.Voice.CallException? p1);

	} // Com.Twilio.Voice.IMessageListener

	/// <summary>
	/// Its onError has the same Java signature as the one in IUnregistrationListener, but the
	/// connector names a different invoker type, so the two interfaces' handlers stay separate.
	/// </summary>
	[global::Android.Runtime.Register ("com/twilio/voice/RegistrationListener", "", "Com.Twilio.Voice.IRegistrationListenerInvoker")]
	public interface IRegistrationListener : global::Android.Runtime.IJavaObject {
		[global::Android.Runtime.Register ("onError", "(Lcom/twilio/voice/RegistrationException;Ljava/lang/String;Ljava/lang/String;)V", "GetOnError_Lcom_twilio_voice_RegistrationException_Ljava_lang_String_Ljava_lang_String_Handler:Com.Twilio.Voice.IRegistrationListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnError (global::Com.Twilio.Voice.RegistrationException? p0, string? p1, string? p2);

		[global::Android.Runtime.Register ("onRegistered", "(Ljava/lang/String;Ljava/lang/String;)V", "GetOnRegistered_Ljava_lang_String_Ljava_lang_String_Handler:Com.Twilio.Voice.IRegistrationListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnRegistered (string? p0, string? p1);

	} // Com.Twilio.Voice.IRegistrationListener

	[global::Android.Runtime.Register ("com/twilio/voice/StatsListener", "", "Com.Twilio.Voice.IStatsListenerInvoker")]
	public interface IStatsListener : global::Android.Runtime.IJavaObject {
		/// <summary>
		/// Java's java.util.List parameter appears here as an IList of StatsReport, and both the
		/// list and its elements are nullable.
		/// </summary>
		[global::Android.Runtime.Register ("onStats", "(Ljava/util/List;)V", "GetOnStats_Ljava_util_List_Handler:Com.Twilio.Voice.IStatsListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnStats (global::System.Collections.Generic.IList<global::Com.Twilio.Voice.StatsReport?>? p0);

	} // Com.Twilio.Voice.IStatsListener

	[global::Android.Runtime.Register ("com/twilio/voice/UnregistrationListener", "", "Com.Twilio.Voice.IUnregistrationListenerInvoker")]
	public interface IUnregistrationListener : global::Android.Runtime.IJavaObject {
		[global::Android.Runtime.Register ("onError", "(Lcom/twilio/voice/RegistrationException;Ljava/lang/String;Ljava/lang/String;)V", "GetOnError_Lcom_twilio_voice_RegistrationException_Ljava_lang_String_Ljava_lang_String_Handler:Com.Twilio.Voice.IUnregistrationListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnError (global::Com.Twilio.Voice.RegistrationException? p0, string? p1, string? p2);

		[global::Android.Runtime.Register ("onUnregistered", "(Ljava/lang/String;Ljava/lang/String;)V", "GetOnUnregistered_Ljava_lang_String_Ljava_lang_String_Handler:Com.Twilio.Voice.IUnregistrationListenerInvoker, Twilio.Voice.Xamarin.Android")]
		void OnUnregistered (string? p0, string? p1);

	} // Com.Twilio.Voice.IUnregistrationListener
}
