using System;

namespace Norreren
{
    /// <summary>
    /// 本地保存的登录状态（由 SecureStorage 读取）
    /// </summary>
    public class LoginStateData
    {
        /// <summary>
        /// 登录的用户名，未登录时为 null
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 服务器发给该账号的登录凭据，查询会员和充值时一并提交
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 会员到期时间（北京时间），null 表示没有到期时间
        /// </summary>
        public DateTime? ExpireTime { get; set; }
    }
}
