/*
 * Encrypts a string to digits only, so the result can be stored as plain text;
 * SiteFixture.StoredPassword repeats these steps to build stored passwords.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class ClsEncrypt
{
    //DES 加密 (CBC, PKCS7)：8位密钥同作 IV，明文为 vText + vAppend 的 UTF-8 字节，返回每字节三位十进制数字
    public string EncryptToNum(string vText, string vKey, string vAppend)
    {
        // DES needs an 8-byte key, so a key of any other length makes CreateEncryptor throw.
        byte[] keyBytes = Encoding.ASCII.GetBytes(vKey);
        byte[] textBytes = Encoding.UTF8.GetBytes(vText + vAppend);
        using (DES des = DES.Create())
        using (ICryptoTransform encryptor = des.CreateEncryptor(keyBytes, keyBytes))
        {
            StringBuilder result = new StringBuilder();
            foreach (byte b in encryptor.TransformFinalBlock(textBytes, 0, textBytes.Length))
            {
                // PKCS7 pads to whole 8-byte blocks, and each byte gives three digits: a 9-byte
                // text encrypts to 16 bytes, or 48 digits.
                result.Append(b.ToString("000"));
            }
            return result.ToString();
        }
    }
}
