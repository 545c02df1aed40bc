/*
 * Holds application-wide values: a lazily created shared instance exposes the icon resource URI, a
 * localized display name, the entry assembly version, and fixed package, platform and key strings.
 * Each getter computes or returns its value on every call, and only the instance itself is cached.
 */
using Netpower.Models.App;
using System;
using System.Reflection;

namespace GIF.Client.Utility
{
    /// <summary>
    /// 应用程序信息统一处理,一些常量
    /// </summary>
    public class AppInfoUtils
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the factory at most once, even when
        /// Instance is first read from several threads at once.
        /// </summary>
        private static Lazy<AppInfoUtils> s_r_instance = new Lazy<AppInfoUtils>(() => new AppInfoUtils());

        /// <summary>
        /// 实例，单例
        /// </summary>
        public static AppInfoUtils Instance
        {
            get
            {
                return s_r_instance.Value;
            }
        }

        public AppInfoUtils()
        {
        }

        /// <summary>
        /// 应用程序图标
        /// </summary>
        public string AppIcon
        {
            // Builds a WPF pack URI to Resources/gif.ico inside the assembly running this code, so
            // the path follows that assembly's name.
            get { return "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/gif.ico"; }
        }

        /// <summary>
        /// 获取应用程序名称
        /// </summary>
        public string AppName
        {
            get
            {
                return Common.Core.LanguageHelper.GetValue("ApplicationName");
            }
        }

        /// <summary>
        /// 获取应用程序版本
        /// </summary>
        public string AppVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// 应用包名
        /// </summary>
        public string AppPackage
        {
            get { return "windows.netpower.gif"; }
        }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public PublishPlatform Platform
        {
            get { return PublishPlatform.Windows; }
        }

        /// <summary>
        /// 官网接口apikey
        /// </summary>
        public string NetpowerApiKey
        {
            get { return "YOUR_API_KEY"; }
        }
    }
}
