/*
 * Exposes an embedded PNG, building a new Bitmap from the assembly's manifest resource stream on
 * every read, so each caller owns its own copy.
 */
using System.Drawing;

namespace Norreren.Properties
{
    /// <summary>
    /// 程序内嵌资源
    /// </summary>
    internal static class Resources
    {
        /// <summary>在线客服欢迎页背景图</summary>
        internal static Bitmap kefubg02
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Norreren.Properties.kefubg02.png")); }
        }
    }
}
