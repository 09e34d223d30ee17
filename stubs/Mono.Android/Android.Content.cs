// Stands in for Mono.Android's Android.Content, Android.App, Android.OS and Android.Net: the context and the application's context, intents, activities and how the system creates them.
using System;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        /// <summary>No other app is installed here to show what the intent asks for, so it is written to the console.</summary>
        public virtual void StartActivity(Intent intent) => Console.WriteLine($"[{intent.Action}] {intent.Data} {intent.Type}");
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>The context of this process's one application.</summary>
        public static Android.Content.Context Context { get; } = new Application();
    }

    public class Activity : Android.Content.Context
    {
        /// <summary>Called by the system (Instrumentation) when the activity is created.</summary>
        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
    }

    /// <summary>How the system drives activities; a host calls it to create one.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public virtual void CallActivityOnCreate(Activity activity, Android.OS.Bundle icicle) => activity.OnCreate(icicle);
    }

    /// <summary>Declares an activity in the manifest; MainLauncher makes it the one the launcher starts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }
}
