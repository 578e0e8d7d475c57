/*
 * Encrypts a string with AES into Base64 text and reverses the process, using as key and IV the
 * UTF-8 bytes of two constant strings. Both methods log and return null on any failure rather than
 * throwing, so callers must check for null before using the result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalmeDor.Models.Commons
{
    public class CryptoUtility
    {
        /// <summary> AES暗号鍵。</summary>
        private const string c_aesKey = @"YOUR_AES_KEY_32_CHARACTERS_HERE_";

        /// <summary> AES初期化ベクトル。</summary>
        private const string c_aesIv = @"YOUR_AES_IV_16CH";

        /// <summary>
        /// 指定した平文文字列をAES暗号化し、Base64文字列で得る。
        /// </summary>
        /// <param name="plainText">暗号化対象文字列。</param>
        /// <returns>Base64文字列での暗号文。</returns>
        /// <remarks>AES暗号化及びBase64エンコード処理で例外が発生した場合はnullを返す。</remarks>
        public static string AesEncrypt(string plainText)
        {
            string value = null;

            // Aes.Create and CreateEncryptor throw if the key or IV bytes are not a valid AES
            // length (16, 24 or 32 bytes for the key, 16 for the IV). That exception lands in the
            // catch below and the method returns null.
            try
            {
                // AESの初期化。
                using (Aes aes = Aes.Create())
                {
                    // 暗号化プロバイダを作成する。
                    using (ICryptoTransform encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(c_aesKey), Encoding.UTF8.GetBytes(c_aesIv)))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                // 暗号化処理実施。
                                using (var sw = new StreamWriter(cs))
                                {
                                    // A null plaintext writes nothing and so encrypts like an
                                    // empty string; even empty input produces one full padded
                                    // 16-byte block.
                                    sw.Write(plainText);
                                }

                                // Reads only after the StreamWriter's using block has closed the
                                // writer. Closing it also closes the CryptoStream, which writes
                                // the final padded block, so reading inside that block would miss
                                // the last block. MemoryStream.ToArray still works after the
                                // stream is closed.
                                value = Convert.ToBase64String(memoryStream.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
            }

            return value;
        }

        /// <summary>
        /// 指定したBase64文字列をAES復号化し、平文文字列で得る。
        /// </summary>
        /// <param name="base64Text">Base64文字列での暗号文。</param>
        /// <returns>暗号化対象文字列。</returns>
        /// <remarks>AES復号化及びBase64デコード処理で例外が発生した場合はnullを返す。</remarks>
        public static string AesDecrypt(string base64Text)
        {
            string value = null;

            try
            {
                // Invalid Base64 or a null argument throws here, before any AES work, and the
                // method returns null.
                byte[] bytes = Convert.FromBase64String(base64Text);

                // AESの初期化。
                using (Aes aes = Aes.Create())
                {
                    // 復号化プロバイダを作成する。
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(c_aesKey), Encoding.UTF8.GetBytes(c_aesIv)))
                    {
                        using (MemoryStream memoryStream = new MemoryStream(bytes))
                        {
                            using (CryptoStream cs = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // 復号化処理実施。
                                using (StreamReader sr = new StreamReader(cs))
                                {
                                    // Ciphertext that was not produced with the same key and IV,
                                    // or that was truncated, normally fails padding removal during
                                    // this read and also yields null.
                                    value = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
            }

            return value;
        }
    }
}
