using System;
using Android.Runtime;

internal delegate void _JniMarshal_PPZ_V(IntPtr jnienv, IntPtr klass, bool p0);


internal delegate void _JniMarshal_PPF_V(IntPtr jnienv, IntPtr klass, float p0);


internal delegate void _JniMarshal_PPI_V(IntPtr jnienv, IntPtr klass, int p0);


internal delegate void _JniMarshal_PPL_V(IntPtr jnienv, IntPtr klass, IntPtr p0);
