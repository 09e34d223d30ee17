// Stand-in for MvvmCross (localization and the ResxLocalization plugin): language binders reading texts through the registered text provider.
using System.Resources;
using MvvmCross.Localization;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string namespaceName;
        private readonly string typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            this.namespaceName = namespaceName;
            this.typeName = typeName;
        }

        public string GetText(string entryKey) =>
            Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText(namespaceName, typeName, entryKey);
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    public class MvxResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }

        /// <summary>Looks up "{typeKey}.{name}" (just name without a type key); null when missing.</summary>
        public string GetText(string namespaceKey, string typeKey, string name) =>
            resourceManager.GetString(string.IsNullOrEmpty(typeKey) ? name : typeKey + "." + name);
    }
}
