// Stands in for Mono.Android's Android.Content and Android.App: the context and the application's context.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object { }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>The context of this process's one application.</summary>
        public static Android.Content.Context Context { get; } = new Application();
    }
}
