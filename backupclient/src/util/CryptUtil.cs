/*
 * Hashes text with MD5 over its UTF-8 bytes and returns the digest as a hex string built by
 * BackupUtil.ToHexString.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace backup.util
{
    public class CryptUtil
    {
        /// <summary>
        /// UTF-8 文本的 MD5 十六进制串
        /// </summary>
        public static String MD5Encrypt(String text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BackupUtil.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
