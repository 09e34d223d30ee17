using System;
using Android.Runtime;

internal delegate bool _JniMarshal_PP_Z(IntPtr jnienv, IntPtr klass);
