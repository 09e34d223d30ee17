using System;
using Android.Runtime;

internal delegate int _JniMarshal_PPII_I(IntPtr jnienv, IntPtr klass, int p0, int p1);
