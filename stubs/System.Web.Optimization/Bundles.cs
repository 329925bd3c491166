// Stand-in for System.Web.Optimization (not served here): the application's bundles are
// registered by their virtual path with the files they include; nothing here combines or serves them.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly string virtualPath;
        private readonly List<string> files = new List<string>();

        public Bundle(string virtualPath)
        {
            this.virtualPath = virtualPath;
        }

        public Bundle Include(params string[] virtualPaths)
        {
            files.AddRange(virtualPaths);
            return this;
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class BundleCollection : Collection<Bundle>
    {
    }

    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();
    }
}
