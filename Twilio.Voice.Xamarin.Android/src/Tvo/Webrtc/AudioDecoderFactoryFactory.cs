/*
 * Declares C# bindings for Java interfaces and annotation types in the tvo.webrtc package. Each
 * factory interface has one no-argument method returning a Java long. The two annotation
 * interfaces extend IAnnotation and expose the annotation's value element, and ILoggable carries a
 * single log callback.
 */
namespace Tvo.Webrtc {

	[global::Android.Runtime.Register ("tvo/webrtc/AudioDecoderFactoryFactory", "", "Tvo.Webrtc.IAudioDecoderFactoryFactoryInvoker")]
	public interface IAudioDecoderFactoryFactory : global::Android.Runtime.IJavaObject {
		/// <summary>
		/// "J" is Java's 64-bit long, which maps directly to C# long, so no conversion happens on
		/// the returned value.
		/// </summary>
		[global::Android.Runtime.Register ("createNativeAudioDecoderFactory", "()J", "GetCreateNativeAudioDecoderFactoryHandler:Tvo.Webrtc.IAudioDecoderFactoryFactoryInvoker, Twilio.Voice.Xamarin.Android")]
		long CreateNativeAudioDecoderFactory ();
	}

	[global::Android.Runtime.Register ("tvo/webrtc/AudioEncoderFactoryFactory", "", "Tvo.Webrtc.IAudioEncoderFactoryFactoryInvoker")]
	public interface IAudioEncoderFactoryFactory : global::Android.Runtime.IJavaObject {
		[global::Android.Runtime.Register ("createNativeAudioEncoderFactory", "()J", "GetCreateNativeAudioEncoderFactoryHandler:Tvo.Webrtc.IAudioEncoderFactoryFactoryInvoker, Twilio.Voice.Xamarin.Android")]
		long CreateNativeAudioEncoderFactory ();
	}

	[global::Android.Runtime.Register ("tvo/webrtc/CalledByNative", "", "Tvo.Webrtc.ICalledByNativeInvoker")]
	public interface ICalledByNative : global::Java.Lang.Annotation.IAnnotation {
		/// <summary>
		/// Java reads annotation elements as no-argument methods, so value is bound as a method
		/// returning a nullable string rather than as a property.
		/// </summary>
		[global::Android.Runtime.Register ("value", "()Ljava/lang/String;", "GetValueHandler:Tvo.Webrtc.ICalledByNativeInvoker, Twilio.Voice.Xamarin.Android")]
		string? Value ();
	}

	[global::Android.Runtime.Register ("tvo/webrtc/CalledByNativeUnchecked", "", "Tvo.Webrtc.ICalledByNativeUncheckedInvoker")]
	public interface ICalledByNativeUnchecked : global::Java.Lang.Annotation.IAnnotation {
		[global::Android.Runtime.Register ("value", "()Ljava/lang/String;", "GetValueHandler:Tvo.Webrtc.ICalledByNativeUncheckedInvoker, Twilio.Voice.Xamarin.Android")]
		string? Value ();
	}

	[global::Android.Runtime.Register ("tvo/webrtc/Loggable", "", "Tvo.Webrtc.ILoggableInvoker")]
	public interface ILoggable : global::Android.Runtime.IJavaObject {
		/// <summary>
		/// The $ in Logging$Severity marks a nested Java class, bound here as the C# nested type
		/// Logging.Severity. The arguments keep the Java order: string, severity, string.
		/// </summary>
		[global::Android.Runtime.Register ("onLogMessage", "(Ljava/lang/String;Ltvo/webrtc/Logging$Severity;Ljava/lang/String;)V", "GetOnLogMessage_Ljava_lang_String_Ltvo_webrtc_Logging_Severity_Ljava_lang_String_Handler:Tvo.Webrtc.ILoggableInvoker, Twilio.Voice.Xamarin.Android")]
		void OnLogMessage (string? p0, global::Tvo.Webrtc.Logging.Severity? p1, string? p2);
	}
}
