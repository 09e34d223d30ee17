using System;
using Android.Runtime;

internal delegate IntPtr _JniMarshal_PP_L(IntPtr jnienv, IntPtr klass);


internal delegate float _JniMarshal_PP_F(IntPtr jnienv, IntPtr klass);
