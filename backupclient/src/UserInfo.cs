/*
 * One system user account with its stored password value and admin flag; UserRole turns the flag
 * into a display label.
 */
using System;

namespace backup.client
{
    /// <summary>
    /// 系统用户：Password 为密码的 MD5
    /// </summary>
    public class UserInfo
    {
        public String UserName { get; set; }
        public String Password { get; set; }
        public bool AdminUser { get; set; }
        public String UserRole
        {
            get { return AdminUser ? "管理员" : "普通用户"; }
        }
    }
}
