using System;
using Android.Runtime;

internal delegate bool _JniMarshal_PPIII_Z(IntPtr jnienv, IntPtr klass, int p0, int p1, int p2);
