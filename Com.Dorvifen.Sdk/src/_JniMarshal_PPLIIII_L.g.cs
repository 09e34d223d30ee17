using System;
using Android.Runtime;

internal delegate IntPtr _JniMarshal_PPLIIII_L(IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, int p3, int p4);
