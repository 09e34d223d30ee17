// Stands in for the voice SDK classes that the binding's interfaces name and nothing here calls: declared only.
namespace Com.Twilio.Voice
{
    public class AudioFormat : Java.Lang.Object { }

    public class AudioDeviceContext : Java.Lang.Object { }

    public class CallInvite : Java.Lang.Object { }

    public class CancelledCallInvite : Java.Lang.Object { }

    public class StatsReport : Java.Lang.Object { }
}

namespace Tvo.Webrtc
{
    public class Logging : Java.Lang.Object
    {
        public class Severity : Java.Lang.Object { }
    }
}
