/*
 * Loads the saved login state. The per-user file is decrypted with the current Windows user's
 * DPAPI key and parsed as JSON into a LoginStateData. A missing, foreign or damaged file yields an
 * empty state instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace Norreren
{
    /// <summary>
    /// 登录状态的本地存储：文件内容按当前 Windows 用户加密（DPAPI），其他用户无法读取。
    /// </summary>
    public static class SecureStorage
    {
        /// <summary>
        /// The file holds the DPAPI-protected UTF-8 JSON {"Username","Token","ExpireTime"}, with
        /// ExpireTime written as "yyyy-MM-dd HH:mm:ss" Beijing time.
        /// </summary>
        public static string LoginStatePath
        {
            get
            {
                // The path sits under the roaming application-data folder, so each Windows user
                // gets their own path. Nothing here creates the folder or the file.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Norreren", "login.dat");
            }
        }

        /// <summary>
        /// 读取本地登录状态。文件不存在或无法解密时返回空状态（从不返回 null）。
        /// </summary>
        public static LoginStateData ReadLoginState()
        {
            // A missing file returns this object as is. The catch builds a fresh object instead,
            // so a failure partway through never returns half-filled fields.
            var state = new LoginStateData();
            try
            {
                if (!File.Exists(LoginStatePath)) return state;

                // Null entropy and CurrentUser scope must match how the file was protected. Any
                // mismatch makes Unprotect throw, and the catch turns that into an empty state.
                byte[] data = ProtectedData.Unprotect(File.ReadAllBytes(LoginStatePath), null, DataProtectionScope.CurrentUser);
                var values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(data));
                state.Username = LoginService.GetJsonString(values, "Username");
                state.Token = LoginService.GetJsonString(values, "Token");

                DateTime expireTime;
                // If the exact invariant parse fails, ExpireTime keeps whatever value the new
                // LoginStateData gave it. A parsed value has DateTimeKind.Unspecified and is not
                // converted out of Beijing time.
                if (DateTime.TryParseExact(LoginService.GetJsonString(values, "ExpireTime"), "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out expireTime))
                {
                    state.ExpireTime = expireTime;
                }
            }
            catch
            {
                // 文件损坏或属于其他用户：按未登录处理
                return new LoginStateData();
            }
            return state;
        }
    }
}
