using System;
using Android.Runtime;

internal delegate int _JniMarshal_PP_I(IntPtr jnienv, IntPtr klass);
