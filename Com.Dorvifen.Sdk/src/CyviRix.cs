/*
 * Exposes the Java class com/dorvifen/sdk/CyviRix to managed code, covering its int and string
 * instance fields and its instance methods. Calls run in two directions. Managed calls go through
 * _members, which finds each Java field or method by name and JNI signature and invokes it with
 * marshaled arguments. When Java calls a registered method on an instance whose managed type
 * overrides it, the static n_ method finds the managed peer and calls the virtual member. The
 * Get...Handler methods named in each Register attribute build those callback delegates on first
 * request and cache them in the cb_ fields. Strings become local Java references that are deleted
 * after the call, while object arguments are held alive until Java returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Dorvifen.Sdk {
	/// <summary>
	/// DoNotGenerateAcw means no Java wrapper class is produced for this type. The Java class
	/// com/dorvifen/sdk/CyviRix must therefore already ship in the app, or the first member access
	/// fails to resolve.
	/// </summary>
	[Register ("com/dorvifen/sdk/CyviRix", DoNotGenerateAcw=true)]
	public class CyviRix : global::Java.Lang.Object {
		/// <summary>
		/// Each cb_ field holds the delegate its Get...Handler method builds. It stays null until
		/// that handler is first requested, and after that the same delegate is returned on every
		/// later request.
		/// </summary>
		private static Delegate cb_GetBackLight;
		private static Delegate cb_GetUniqueID;
		private static Delegate cb_GetIO_II;
		private static Delegate cb_HideNviBarFull;
		private static Delegate cb_ReturnLauncher_Landroid_content_Context_;
		private static Delegate cb_SendCmd_Ljava_lang_String_;
		private static Delegate cb_SetBackLight_Landroid_app_Activity_I;
		private static Delegate cb_SetBeep_Z;
		private static Delegate cb_SetIO_II;
		private static Delegate cb_SetIoMode_III;
		private static Delegate cb_SetLed_Z;
		private static Delegate cb_ShowNviBarFull;
		private static Delegate cb_StartAutoBacklight_I;
		private static Delegate cb_StopAutoBacklight;
		private static Delegate cb_UpdateBootAnimationLogo_Ljava_lang_String_;
		private static Delegate cb_UpdateBootStaticLogo_Ljava_lang_String_;
		private static Delegate cb_close;
		private static Delegate cb_closeCom_Ljava_io_FileDescriptor_;
		private static Delegate cb_openCom_Ljava_lang_String_IIII;
		private static Delegate cb_openComNonBlock_Ljava_lang_String_IIII;

		/// <summary>
		/// These int properties read and write Java instance fields, not statics. The part after
		/// the dot in each key is the field's JNI type, and "I" means int. If the name or type
		/// stops matching the Java field, the JNI field lookup fails.
		/// </summary>
		[Register ("IO_INTR_BOTH_EDGE_TRIGGERED")]
		public int IoIntrBothEdgeTriggered {
			get {
				// Every get and set crosses into Java and nothing is cached on the managed side,
				// so a value written from Java shows up on the next read here.
				return _members.InstanceFields.GetInt32Value ("IO_INTR_BOTH_EDGE_TRIGGERED.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_BOTH_EDGE_TRIGGERED.I", this, value);
			}
		}

		[Register ("IO_INTR_FALLING_EDGE_TRIGGERED")]
		public int IoIntrFallingEdgeTriggered {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_INTR_FALLING_EDGE_TRIGGERED.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_FALLING_EDGE_TRIGGERED.I", this, value);
			}
		}

		[Register ("IO_INTR_HIGH_LEVEL_TRIGGERED")]
		public int IoIntrHighLevelTriggered {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_INTR_HIGH_LEVEL_TRIGGERED.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_HIGH_LEVEL_TRIGGERED.I", this, value);
			}
		}

		[Register ("IO_INTR_LOW_LEVEL_TRIGGERED")]
		public int IoIntrLowLevelTriggered {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_INTR_LOW_LEVEL_TRIGGERED.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_LOW_LEVEL_TRIGGERED.I", this, value);
			}
		}

		[Register ("IO_INTR_MODE")]
		public int IoIntrMode {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_INTR_MODE.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_MODE.I", this, value);
			}
		}

		[Register ("IO_INTR_RISING_EDGE_TRIGGERED")]
		public int IoIntrRisingEdgeTriggered {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_INTR_RISING_EDGE_TRIGGERED.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_INTR_RISING_EDGE_TRIGGERED.I", this, value);
			}
		}

		[Register ("IO_POLLING_MODE")]
		public int IoPollingMode {
			get {
				return _members.InstanceFields.GetInt32Value ("IO_POLLING_MODE.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("IO_POLLING_MODE.I", this, value);
			}
		}

		/// <summary>
		/// Reading a string field yields a local reference. GetString copies it into a managed
		/// string, and TransferLocalRef releases that reference afterwards.
		/// </summary>
		[Register ("ttySAC0")]
		public string TtySAC0 {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("ttySAC0.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The setter creates a new local Java string. The field keeps its own reference
				// once SetValue stores it, so the local reference is deleted in finally, even if
				// SetValue throws.
				var __arg_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("ttySAC0.Ljava/lang/String;", this, new JniObjectReference (__arg_value));
				} finally {
					JNIEnv.DeleteLocalRef (__arg_value);
				}
			}
		}

		[Register ("ttySAC1")]
		public string TtySAC1 {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("ttySAC1.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				var __arg_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("ttySAC1.Ljava/lang/String;", this, new JniObjectReference (__arg_value));
				} finally {
					JNIEnv.DeleteLocalRef (__arg_value);
				}
			}
		}

		[Register ("ttySAC2")]
		public string TtySAC2 {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("ttySAC2.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				var __arg_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("ttySAC2.Ljava/lang/String;", this, new JniObjectReference (__arg_value));
				} finally {
					JNIEnv.DeleteLocalRef (__arg_value);
				}
			}
		}

		[Register ("ttySAC3")]
		public string TtySAC3 {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("ttySAC3.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				var __arg_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("ttySAC3.Ljava/lang/String;", this, new JniObjectReference (__arg_value));
				} finally {
					JNIEnv.DeleteLocalRef (__arg_value);
				}
			}
		}

		[Register ("ttySAC4")]
		public string TtySAC4 {
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("ttySAC4.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				var __arg_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("ttySAC4.Ljava/lang/String;", this, new JniObjectReference (__arg_value));
				} finally {
					JNIEnv.DeleteLocalRef (__arg_value);
				}
			}
		}

		/// <summary>
		/// This is the Java class handle for CyviRix, obtained through _members. The new modifier
		/// hides the base class's class_ref so callers in this assembly get this type's class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Overriding this routes lookups through CyviRix's Java class rather than the base
			// object's. Java.Interop uses ManagedPeerType here to choose between a virtual and a
			// non-virtual Java call. A managed subclass that overrides a member and calls base
			// therefore reaches the Java code instead of looping back through its own n_ callback.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Both threshold members report CyviRix's own Java class and managed type.
			// Java.Lang.Object compares them with the runtime type of this instance when choosing
			// the call path.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java object, for example inside
		/// the GetObject&lt;CyviRix&gt; calls below. Removing it breaks every Java-to-managed
		/// callback.
		/// </summary>
		protected CyviRix (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// One _members instance is shared by all instances and subclasses. It ties the Java class
		/// name to this managed type, and every "name.signature" key below is resolved through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/dorvifen/sdk/CyviRix", typeof (CyviRix));

		[Register (".ctor", "()V", "")]
		public unsafe CyviRix () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means this peer is already bound to a Java object, so creating
			// another Java instance is skipped.
			if (Handle != IntPtr.Zero)
				return;

			// GetType() rather than typeof(CyviRix) makes a managed subclass get its own Java
			// type. The handle is stored before FinishCreateInstance, so callbacks made while the
			// Java constructor runs can find this peer.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// FinishCreateInstance must use the same "()V" signature as StartCreateInstance,
			// because both halves refer to the same Java constructor.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// BackLight's Register attribute names this method. The delegate type _JniMarshal_PP_L
		/// matches the callback's native shape: an environment pointer, a this pointer and an
		/// object reference as the result.
		/// </summary>
		static Delegate GetGetBackLightHandler ()
		{
			if (cb_GetBackLight == null)
				cb_GetBackLight = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetBackLight);
			return cb_GetBackLight;
		}

		/// <summary>
		/// Runs when Java calls GetBackLight on an object whose managed type overrides BackLight.
		/// DoNotTransfer leaves the caller's reference alone. ToLocalJniHandle returns a new local
		/// reference to the Integer, which becomes the Java method's result.
		/// </summary>
		static IntPtr n_GetBackLight (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle( Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).BackLight);
		}

		public virtual unsafe global::Java.Lang.Integer BackLight {
			[Register ("GetBackLight", "()Ljava/lang/Integer;", "GetGetBackLightHandler")]
			get {
				// The result is a boxed Java Integer rather than an int, so it can be null if the
				// Java method returns null. GetObject wraps the returned local reference and takes
				// ownership of it.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (_members.InstanceMethods.InvokeVirtualObjectMethod ("GetBackLight.()Ljava/lang/Integer;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetUniqueIDHandler ()
		{
			if (cb_GetUniqueID == null)
				cb_GetUniqueID = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetUniqueID);
			return cb_GetUniqueID;
		}

		/// <summary>
		/// NewString turns the managed override's result into a fresh local Java string, which is
		/// handed back as the callback's return value.
		/// </summary>
		static IntPtr n_GetUniqueID (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).UniqueID);
		}

		public virtual unsafe string UniqueID {
			[Register ("GetUniqueID", "()Ljava/lang/String;", "GetGetUniqueIDHandler")]
			get {
				// The returned local reference is copied into a managed string and then released
				// because of TransferLocalRef.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("GetUniqueID.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetIO_IIHandler ()
		{
			if (cb_GetIO_II == null)
				cb_GetIO_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_I) n_GetIO_II);
			return cb_GetIO_II;
		}

		/// <summary>
		/// Both ints and the int result cross JNI by value, so this callback has no references to
		/// manage beyond finding the peer.
		/// </summary>
		static int n_GetIO_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			return Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).GetIO (p0, p1);
		}

		[Register ("GetIO", "(II)I", "GetGetIO_IIHandler")]
		public virtual unsafe int GetIO (int p0, int p1)
		{
			// __id is the Java method name joined to its JNI signature. It has to match the Java
			// declaration exactly, because _members uses it to look up the method.
			const string __id = "GetIO.(II)I";
			// Arguments sit in a stack buffer with one slot per parameter. Slot order is the order
			// Java receives them, so p0 goes first and p1 second.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		static Delegate GetHideNviBarFullHandler ()
		{
			if (cb_HideNviBarFull == null)
				cb_HideNviBarFull = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_HideNviBarFull);
			return cb_HideNviBarFull;
		}

		/// <summary>
		/// No arguments and no result, so the callback only resolves the managed peer for
		/// native__this and calls its HideNviBarFull.
		/// </summary>
		static void n_HideNviBarFull (IntPtr jnienv, IntPtr native__this)
		{
			Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).HideNviBarFull ();
		}

		[Register ("HideNviBarFull", "()V", "GetHideNviBarFullHandler")]
		public virtual unsafe void HideNviBarFull ()
		{
			const string __id = "HideNviBarFull.()V";
			try {
				// A null argument pointer tells the invoker there are no parameters, which matches
				// the "()V" signature.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate GetReturnLauncher_Landroid_content_Context_Handler ()
		{
			if (cb_ReturnLauncher_Landroid_content_Context_ == null)
				cb_ReturnLauncher_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_ReturnLauncher_Landroid_content_Context_);
			return cb_ReturnLauncher_Landroid_content_Context_;
		}

		/// <summary>
		/// Java lends both references for the length of the call, hence DoNotTransfer on each.
		/// GetObject returns the managed wrapper for context, creating one if none exists.
		/// </summary>
		static void n_ReturnLauncher_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context)
		{
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			Android.Content.Context context = Java.Lang.Object.GetObject<Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			__this.ReturnLauncher (context);
		}

		[Register ("ReturnLauncher", "(Landroid/content/Context;)V", "GetReturnLauncher_Landroid_content_Context_Handler")]
		public virtual unsafe void ReturnLauncher (global::Android.Content.Context context)
		{
			const string __id = "ReturnLauncher.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context reaches Java as IntPtr.Zero, which is a null reference. Otherwise
				// the wrapper's existing handle is passed and no new reference is created.
				__args [0] = new JniArgumentValue (((object) context) == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// KeepAlive keeps the context wrapper reachable until the Java call has returned,
				// so it cannot be finalized while Java is still using the handle taken from it.
				global::System.GC.KeepAlive (context);
			}
		}

		static Delegate GetSendCmd_Ljava_lang_String_Handler ()
		{
			if (cb_SendCmd_Ljava_lang_String_ == null)
				cb_SendCmd_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SendCmd_Ljava_lang_String_);
			return cb_SendCmd_Ljava_lang_String_;
		}

		static void n_SendCmd_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cmd)
		{
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The command text is copied out of a borrowed Java reference. The caller still owns
			// that reference, so it is not deleted here.
			string cmd = JNIEnv.GetString (native_cmd, JniHandleOwnership.DoNotTransfer);
			__this.SendCmd (cmd);
		}

		[Register ("SendCmd", "(Ljava/lang/String;)V", "GetSendCmd_Ljava_lang_String_Handler")]
		public virtual unsafe void SendCmd (string cmd)
		{
			const string __id = "SendCmd.(Ljava/lang/String;)V";
			// NewString makes a local reference that this method owns. It is deleted in finally
			// whether the Java call returns normally or throws.
			var native_cmd = JNIEnv.NewString (cmd);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_cmd);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_cmd);
			}
		}

		static Delegate GetSetBackLight_Landroid_app_Activity_IHandler ()
		{
			if (cb_SetBackLight_Landroid_app_Activity_I == null)
				cb_SetBackLight_Landroid_app_Activity_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_SetBackLight_Landroid_app_Activity_I);
			return cb_SetBackLight_Landroid_app_Activity_I;
		}

		/// <summary>
		/// dx arrives as a plain int. Only the activity reference has to be mapped to its managed
		/// wrapper before dispatch.
		/// </summary>
		static void n_SetBackLight_Landroid_app_Activity_I (IntPtr jnienv, IntPtr native__this, IntPtr native_activity, int dx)
		{
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			Android.App.Activity activity = Java.Lang.Object.GetObject<Android.App.Activity> (native_activity, JniHandleOwnership.DoNotTransfer);
			__this.SetBackLight (activity, dx);
		}

		[Register ("SetBackLight", "(Landroid/app/Activity;I)V", "GetSetBackLight_Landroid_app_Activity_IHandler")]
		public virtual unsafe void SetBackLight (global::Android.App.Activity activity, int dx)
		{
			const string __id = "SetBackLight.(Landroid/app/Activity;I)V";
			try {
				// The buffer must follow "(Landroid/app/Activity;I)V": the activity reference in
				// slot 0, then dx in slot 1.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (((object) activity) == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				__args [1] = new JniArgumentValue (dx);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The activity wrapper is held alive across the Java call for the same reason as
				// the context in ReturnLauncher.
				global::System.GC.KeepAlive (activity);
			}
		}

		static Delegate GetSetBeep_ZHandler ()
		{
			if (cb_SetBeep_Z == null)
				cb_SetBeep_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetBeep_Z);
			return cb_SetBeep_Z;
		}

		/// <summary>
		/// The managed peer is looked up and flag is passed straight to the override.
		/// </summary>
		static void n_SetBeep_Z (IntPtr jnienv, IntPtr native__this, bool flag)
		{
			Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetBeep (flag);
		}

		[Register ("SetBeep", "(Z)V", "GetSetBeep_ZHandler")]
		public virtual unsafe void SetBeep (bool flag)
		{
			const string __id = "SetBeep.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// flag fills the single "Z" slot. SetLed below has the same "(Z)V" shape and
				// marshals its flag the same way.
				__args [0] = new JniArgumentValue (flag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		static Delegate GetSetIO_IIHandler ()
		{
			if (cb_SetIO_II == null)
				cb_SetIO_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_Z) n_SetIO_II);
			return cb_SetIO_II;
		}

		/// <summary>
		/// The bool from the managed override becomes the boolean result of the Java call.
		/// </summary>
		static bool n_SetIO_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			return Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetIO (p0, p1);
		}

		[Register ("SetIO", "(II)Z", "GetSetIO_IIHandler")]
		public virtual unsafe bool SetIO (int p0, int p1)
		{
			const string __id = "SetIO.(II)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			// The Java boolean is returned unchanged. What true or false means is decided by the
			// Java method.
			return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
		}

		static Delegate GetSetIoMode_IIIHandler ()
		{
			if (cb_SetIoMode_III == null)
				cb_SetIoMode_III = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIII_Z) n_SetIoMode_III);
			return cb_SetIoMode_III;
		}

		static bool n_SetIoMode_III (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2)
		{
			// All three ints are forwarded in the order Java supplied them.
			return Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetIoMode (p0, p1, p2);
		}

		[Register ("SetIoMode", "(III)Z", "GetSetIoMode_IIIHandler")]
		public virtual unsafe bool SetIoMode (int p0, int p1, int p2)
		{
			const string __id = "SetIoMode.(III)Z";
			// Three slots are filled in the order p0, p1, p2 to match "(III)Z". Swapping any two
			// still compiles, but it changes which value Java sees in each position.
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			__args [2] = new JniArgumentValue (p2);
			return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
		}

		static Delegate GetSetLed_ZHandler ()
		{
			if (cb_SetLed_Z == null)
				cb_SetLed_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetLed_Z);
			return cb_SetLed_Z;
		}

		static void n_SetLed_Z (IntPtr jnienv, IntPtr native__this, bool flag)
		{
			Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetLed (flag);
		}

		[Register ("SetLed", "(Z)V", "GetSetLed_ZHandler")]
		public virtual unsafe void SetLed (bool flag)
		{
			const string __id = "SetLed.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (flag);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		static Delegate GetShowNviBarFullHandler ()
		{
			if (cb_ShowNviBarFull == null)
				cb_ShowNviBarFull = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ShowNviBarFull);
			return cb_ShowNviBarFull;
		}

		/// <summary>
		/// Same call shape as HideNviBarFull: the peer is resolved and the override is called with
		/// no arguments and no result.
		/// </summary>
		static void n_ShowNviBarFull (IntPtr jnienv, IntPtr native__this)
		{
			Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ShowNviBarFull ();
		}

		[Register ("ShowNviBarFull", "()V", "GetShowNviBarFullHandler")]
		public virtual unsafe void ShowNviBarFull ()
		{
			const string __id = "ShowNviBarFull.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate GetStartAutoBacklight_IHandler ()
		{
			if (cb_StartAutoBacklight_I == null)
				cb_StartAutoBacklight_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_Z) n_StartAutoBacklight_I);
			return cb_StartAutoBacklight_I;
		}

		/// <summary>
		/// p0 is forwarded as is, and the override's bool is returned to Java.
		/// </summary>
		static bool n_StartAutoBacklight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			return Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).StartAutoBacklight (p0);
		}

		[Register ("StartAutoBacklight", "(I)Z", "GetStartAutoBacklight_IHandler")]
		public virtual unsafe bool StartAutoBacklight (int p0)
		{
			const string __id = "StartAutoBacklight.(I)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// One int slot for "(I)Z". The boolean comes straight back from the Java method.
			__args [0] = new JniArgumentValue (p0);
			return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
		}

		static Delegate GetStopAutoBacklightHandler ()
		{
			if (cb_StopAutoBacklight == null)
				cb_StopAutoBacklight = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_StopAutoBacklight);
			return cb_StopAutoBacklight;
		}

		static bool n_StopAutoBacklight (IntPtr jnienv, IntPtr native__this)
		{
			return Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).StopAutoBacklight ();
		}

		[Register ("StopAutoBacklight", "()Z", "GetStopAutoBacklightHandler")]
		public virtual unsafe bool StopAutoBacklight ()
		{
			const string __id = "StopAutoBacklight.()Z";
			try {
				// The boolean result is returned from inside try. The empty finally does not
				// change it.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate GetUpdateBootAnimationLogo_Ljava_lang_String_Handler ()
		{
			if (cb_UpdateBootAnimationLogo_Ljava_lang_String_ == null)
				cb_UpdateBootAnimationLogo_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_UpdateBootAnimationLogo_Ljava_lang_String_);
			return cb_UpdateBootAnimationLogo_Ljava_lang_String_;
		}

		static bool n_UpdateBootAnimationLogo_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_logoPath)
		{
			// Both this and the path are borrowed references. The path is copied to a managed
			// string before the override runs, and the override's bool becomes the Java result.
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string logoPath = JNIEnv.GetString (native_logoPath, JniHandleOwnership.DoNotTransfer);
			return __this.UpdateBootAnimationLogo (logoPath);
		}

		[Register ("UpdateBootAnimationLogo", "(Ljava/lang/String;)Z", "GetUpdateBootAnimationLogo_Ljava_lang_String_Handler")]
		public virtual unsafe bool UpdateBootAnimationLogo (string logoPath)
		{
			const string __id = "UpdateBootAnimationLogo.(Ljava/lang/String;)Z";
			// The path becomes a new local string reference. Because it is deleted in finally,
			// returning from inside try still releases it after the boolean has been read.
			var native_logoPath = JNIEnv.NewString (logoPath);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_logoPath);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_logoPath);
			}
		}

		static Delegate GetUpdateBootStaticLogo_Ljava_lang_String_Handler ()
		{
			if (cb_UpdateBootStaticLogo_Ljava_lang_String_ == null)
				cb_UpdateBootStaticLogo_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_UpdateBootStaticLogo_Ljava_lang_String_);
			return cb_UpdateBootStaticLogo_Ljava_lang_String_;
		}

		static bool n_UpdateBootStaticLogo_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_logoPath)
		{
			// Same marshaling as the UpdateBootAnimationLogo callback. Only the managed method
			// called differs.
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string logoPath = JNIEnv.GetString (native_logoPath, JniHandleOwnership.DoNotTransfer);
			return __this.UpdateBootStaticLogo (logoPath);
		}

		[Register ("UpdateBootStaticLogo", "(Ljava/lang/String;)Z", "GetUpdateBootStaticLogo_Ljava_lang_String_Handler")]
		public virtual unsafe bool UpdateBootStaticLogo (string logoPath)
		{
			const string __id = "UpdateBootStaticLogo.(Ljava/lang/String;)Z";
			// The path reference is handled exactly as in UpdateBootAnimationLogo, and only the
			// Java method in __id differs.
			var native_logoPath = JNIEnv.NewString (logoPath);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_logoPath);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_logoPath);
			}
		}

		/// <summary>
		/// The Java method is named close in lowercase. The Register attribute on Close maps the
		/// managed name to it, and this handler supplies the matching callback.
		/// </summary>
		static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Close);
			return cb_close;
		}

		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Close ();
		}

		[Register ("close", "()V", "GetCloseHandler")]
		public virtual unsafe void Close ()
		{
			const string __id = "close.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate GetCloseCom_Ljava_io_FileDescriptor_Handler ()
		{
			if (cb_closeCom_Ljava_io_FileDescriptor_ == null)
				cb_closeCom_Ljava_io_FileDescriptor_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_CloseCom_Ljava_io_FileDescriptor_);
			return cb_closeCom_Ljava_io_FileDescriptor_;
		}

		static void n_CloseCom_Ljava_io_FileDescriptor_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// The FileDescriptor is borrowed from the Java caller and wrapped without taking
			// ownership of its reference.
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			Java.IO.FileDescriptor p0 = Java.Lang.Object.GetObject<Java.IO.FileDescriptor> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.CloseCom (p0);
		}

		[Register ("closeCom", "(Ljava/io/FileDescriptor;)V", "GetCloseCom_Ljava_io_FileDescriptor_Handler")]
		public virtual unsafe void CloseCom (global::Java.IO.FileDescriptor p0)
		{
			const string __id = "closeCom.(Ljava/io/FileDescriptor;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// CloseCom accepts the FileDescriptor type that OpenCom and OpenComNonBlock
				// return. A null descriptor is sent to Java as a null reference.
				__args [0] = new JniArgumentValue (((object) p0) == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The descriptor wrapper stays reachable until the Java call returns, so its
				// handle remains valid during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetOpenCom_Ljava_lang_String_IIIIHandler ()
		{
			if (cb_openCom_Ljava_lang_String_IIII == null)
				cb_openCom_Ljava_lang_String_IIII = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIII_L) n_OpenCom_Ljava_lang_String_IIII);
			return cb_openCom_Ljava_lang_String_IIII;
		}

		static IntPtr n_OpenCom_Ljava_lang_String_IIII (IntPtr jnienv, IntPtr native__this, IntPtr native_path, int baudrate, int databit, int paritybit, int stopbit)
		{
			// The path is copied from a borrowed reference, and the four ints pass through
			// unchanged in declaration order.
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string path = JNIEnv.GetString (native_path, JniHandleOwnership.DoNotTransfer);
			// The override's FileDescriptor is returned as a new local reference, which becomes
			// the Java method's result.
			return JNIEnv.ToLocalJniHandle( __this.OpenCom (path, baudrate, databit, paritybit, stopbit));
		}

		[Register ("openCom", "(Ljava/lang/String;IIII)Ljava/io/FileDescriptor;", "GetOpenCom_Ljava_lang_String_IIIIHandler")]
		public virtual unsafe global::Java.IO.FileDescriptor OpenCom (string path, int baudrate, int databit, int paritybit, int stopbit)
		{
			const string __id = "openCom.(Ljava/lang/String;IIII)Ljava/io/FileDescriptor;";
			var native_path = JNIEnv.NewString (path);
			try {
				// Five slots, one for each parameter of "(Ljava/lang/String;IIII)": path,
				// baudrate, databit, paritybit, stopbit. The four ints share a type, so putting
				// them in the wrong order would not be caught at compile time.
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (native_path);
				__args [1] = new JniArgumentValue (baudrate);
				__args [2] = new JniArgumentValue (databit);
				__args [3] = new JniArgumentValue (paritybit);
				__args [4] = new JniArgumentValue (stopbit);
				// The descriptor comes back as a local reference. Wrapping it with
				// TransferLocalRef makes the managed wrapper its owner, so it is not deleted here.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Java.IO.FileDescriptor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Runs after the result is wrapped, so the path reference is released whether the
				// call succeeds or throws.
				JNIEnv.DeleteLocalRef (native_path);
			}
		}

		static Delegate GetOpenComNonBlock_Ljava_lang_String_IIIIHandler ()
		{
			if (cb_openComNonBlock_Ljava_lang_String_IIII == null)
				cb_openComNonBlock_Ljava_lang_String_IIII = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIII_L) n_OpenComNonBlock_Ljava_lang_String_IIII);
			return cb_openComNonBlock_Ljava_lang_String_IIII;
		}

		static IntPtr n_OpenComNonBlock_Ljava_lang_String_IIII (IntPtr jnienv, IntPtr native__this, IntPtr native_path, int baudrate, int databit, int paritybit, int stopbit)
		{
			// Same dispatch as the OpenCom callback, except that the override called is
			// OpenComNonBlock.
			Com.Dorvifen.Sdk.CyviRix __this = Java.Lang.Object.GetObject<global::Com.Dorvifen.Sdk.CyviRix> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string path = JNIEnv.GetString (native_path, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle( __this.OpenComNonBlock (path, baudrate, databit, paritybit, stopbit));
		}

		[Register ("openComNonBlock", "(Ljava/lang/String;IIII)Ljava/io/FileDescriptor;", "GetOpenComNonBlock_Ljava_lang_String_IIIIHandler")]
		public virtual unsafe global::Java.IO.FileDescriptor OpenComNonBlock (string path, int baudrate, int databit, int paritybit, int stopbit)
		{
			// Arguments, result wrapping and reference cleanup are the same as OpenCom. Only the
			// Java method named in __id differs.
			const string __id = "openComNonBlock.(Ljava/lang/String;IIII)Ljava/io/FileDescriptor;";
			var native_path = JNIEnv.NewString (path);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (native_path);
				__args [1] = new JniArgumentValue (baudrate);
				__args [2] = new JniArgumentValue (databit);
				__args [3] = new JniArgumentValue (paritybit);
				__args [4] = new JniArgumentValue (stopbit);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Java.IO.FileDescriptor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_path);
			}
		}
	}
}
