// Stands in for Xamarin.Kotlin.StdLib's Kotlin.Jvm.Functions.IFunction2, the two-argument callback AudioSwitch calls.
using Android.Runtime;

namespace Kotlin.Jvm.Functions
{
    public interface IFunction2 : IJavaObject
    {
        Java.Lang.Object Invoke(Java.Lang.Object p0, Java.Lang.Object p1);
    }
}
