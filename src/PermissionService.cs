/*
 * Decides whether the current account may use member features: without a login it refuses at once,
 * otherwise it asks the server with the stored username and token. The answer is kept in static
 * fields shared under one lock. A failed request caches nothing, so the next call asks again;
 * ClearCache forces a new query.
 */
using System;

namespace Norreren
{
    /// <summary>
    /// 会员权限检查：未登录直接拒绝；已登录时由服务器判断会员状态，结果缓存到 ClearCache 为止。
    /// </summary>
    public static class PermissionService
    {
        private static readonly object _cacheLock = new object();
        private static bool? _cachedAllowed;
        private static string _cachedMessage;

        /// <summary>
        /// 检查当前账号能否使用会员功能
        /// </summary>
        /// <param name="requireMsg">无权限时的提示文字</param>
        /// <returns>true=有权限</returns>
        public static bool CheckPermission(out string requireMsg)
        {
            // 未登录：不访问网络，直接要求登录
            if (!LoginService.IsLoggedIn())
            {
                requireMsg = "请先登录后再使用此功能！";
                return false;
            }

            // The lock also covers the network request, so concurrent callers wait and only one
            // request is made while the cache is empty.
            lock (_cacheLock)
            {
                if (!_cachedAllowed.HasValue)
                {
                    LoginStateData state = SecureStorage.ReadLoginState();
                    try
                    {
                        var data = LoginService.PostJson("checkpermission", new { username = state.Username, token = state.Token }, 10);
                        object allowed;
                        // Only a boxed boolean true counts as allowed; a missing key, the string
                        // "true" or 1 all give false.
                        _cachedAllowed = data.TryGetValue("allowed", out allowed) && true.Equals(allowed);
                        _cachedMessage = LoginService.GetJsonString(data, "message");
                    }
                    catch (Exception ex)
                    {
                        // 网络失败不缓存，下次再问服务器
                        requireMsg = "无法验证会员状态，请检查网络后重试（" + ex.Message + "）";
                        return false;
                    }
                }

                // On refusal the server's message is returned; when allowed, requireMsg is null.
                requireMsg = _cachedAllowed.Value ? null : _cachedMessage;
                return _cachedAllowed.Value;
            }
        }

        /// <summary>
        /// 清除缓存的会员状态（充值或退出登录后调用）
        /// </summary>
        public static void ClearCache()
        {
            lock (_cacheLock)
            {
                _cachedAllowed = null;
                _cachedMessage = null;
            }
        }
    }
}
