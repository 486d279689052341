/*
 * Wraps AES encryption and MD5 hashing behind one object. The constructor or SetAesKey fixes a
 * 16-character string that EncryptAes and DecryptAes both use, as the key and also as the IV. Text
 * is encrypted with CBC mode and PKCS7 padding and returned as Base64. DecryptAes reverses this
 * only when the object holds the same key string that was used to encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace PDFConverter
{
    class CryptoHelper
    {
        /// <summary>
        /// The key is held as text and turned into bytes with UTF-8 on each call; a 16-character
        /// string gives the 16 bytes AES-128 needs only if every character is ASCII.
        /// </summary>
        private string _key;
        /// <summary>
        /// Always set to the same string as _key, so the IV is the key's 16 UTF-8 bytes.
        /// </summary>
        private string _iv;
        public CryptoHelper()
        {
            string key = "CHANGE_ME_16_KEY";
            // Short keys are padded on the left with '0' characters and long ones are cut to their
            // first 16, so the result is always 16 characters.
            if (key.Length < 16)
            {
                key = key.PadLeft(16, '0');
            }
            if (key.Length > 16)
            {
                key = key.Substring(0, 16);
            }
            _key = key;
            _iv = key;
        }
        /// <summary>
        /// 设置Aes加密的密钥
        /// </summary>
        /// <param name="key">16位的秘钥</param>
        public void SetAesKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(key, "Aes秘钥不能为空");
            }
            // Same normalisation as the constructor, e.g. "abc" becomes "0000000000000abc" and a
            // 20-character key keeps its first 16 characters.
            if (key.Length < 16)
            {
                key = key.PadLeft(16, '0');
            }
            if (key.Length > 16)
            {
                key = key.Substring(0, 16);
            }
            _key = key;
            _iv = key;
        }
        /// <summary>
        /// 进行Aes加密
        /// </summary>
        /// <param name="source">原字符串</param>
        /// <returns>采用base64编码的AES加密字符串</returns>
        public string EncryptAes(string source)
        {
            using (AesCryptoServiceProvider aesCsp = new AesCryptoServiceProvider())
            {
                aesCsp.Key = Encoding.UTF8.GetBytes(_key);
                aesCsp.IV = Encoding.UTF8.GetBytes(_iv);
                aesCsp.Mode = CipherMode.CBC;
                aesCsp.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = aesCsp.CreateEncryptor())
                {
                    byte[] sourceBytes = Encoding.UTF8.GetBytes(source);
                    // TransformFinalBlock pads with PKCS7, so the output is a multiple of 16
                    // bytes: a 5-byte input gives 16 bytes and a 16-byte input gives 32.
                    byte[] encryptBytes = transform.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);
                    aesCsp.Clear();
                    aesCsp.Dispose();
                    return Convert.ToBase64String(encryptBytes, 0, encryptBytes.Length);
                }
            }
        }
        /// <summary>
        /// 进行Aes解密
        /// </summary>
        /// <param name="source">base64编码的已加密字符串</param>
        /// <returns></returns>
        public string DecryptAes(string source)
        {
            using (AesCryptoServiceProvider aesCsp = new AesCryptoServiceProvider())
            {
                aesCsp.Key = Encoding.UTF8.GetBytes(_key);
                aesCsp.IV = Encoding.UTF8.GetBytes(_iv);
                aesCsp.Mode = CipherMode.CBC;
                aesCsp.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = aesCsp.CreateDecryptor())
                {
                    // Throws FormatException if the text is not valid Base64; wrong key or
                    // corrupted data makes the PKCS7 padding check fail with a
                    // CryptographicException.
                    byte[] sourceBytes = Convert.FromBase64String(source);
                    byte[] deCryptBytes = transform.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);
                    aesCsp.Clear();
                    aesCsp.Dispose();
                    return Encoding.UTF8.GetString(deCryptBytes);
                }
            }
        }
        /// <summary>
        /// 进行MD5加密
        /// </summary>
        /// <param name="strText">MT5加密种子</param>
        /// <returns>MD5加密后的字符</returns>
        public string MD5Encrypt(string strText)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(strText));
            // BitConverter gives pairs like "0A-1B"; removing the dashes leaves 32 uppercase hex
            // characters for the 16-byte hash.
            return System.BitConverter.ToString(result).Replace("-", "");
        }
    }
}
