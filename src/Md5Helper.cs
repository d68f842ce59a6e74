/*
 * Computes MD5 digests of files, byte arrays, strings and streams. Each hash method has a
 * hex-string twin that passes its bytes through BinToHexString. Null or missing input yields a
 * null hash, which becomes an empty string, so callers can test for emptiness instead of catching
 * exceptions.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5工具类
/// </summary>
public sealed class Md5Helper
{
    #region "对外方法"

    /// <summary>
    /// 获取文件MD5码的十六进制字符串
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string ComputeFileMd5(string fileName)
    {
        return BinToHexString(ComputeFileHash(fileName));
    }

    /// <summary>
    /// 获取文件MD5码
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static byte[] ComputeFileHash(string fileName)
    {
        byte[] md5Code = null;
        // A blank name or a missing file gives null instead of throwing.
        if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                md5Code = md5.ComputeHash(fileStream);
            }
        }
        return md5Code;
    }

    /// <summary>
    /// 获取二进制数据MD5码的十六进制字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string ComputeBytesMd5(byte[] data)
    {
        // This wrapper is an instance method, so it needs a Md5Helper instance, unlike its static
        // siblings.
        return BinToHexString(ComputeBytesHash(data));
    }

    /// <summary>
    /// 获取二进制数据MD5码
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] ComputeBytesHash(byte[] data)
    {
        byte[] md5Code = null;
        if (data != null)
        {
            using (MD5 md5 = MD5.Create())
                md5Code = md5.ComputeHash(data);
        }
        return md5Code;
    }

    /// <summary>
    /// 获取字符串MD5码的十六进制字符串
    /// </summary>
    /// <param name="str"></param>
    /// <param name="encoding"></param>
    /// <returns></returns>
    public static string ComputeTextMd5(string str, Encoding encoding)
    {
        return BinToHexString(ComputeTextHash(str, encoding));
    }

    /// <summary>
    /// 获取字符串MD5码
    /// </summary>
    /// <param name="str"></param>
    /// <param name="encoding"></param>
    /// <returns></returns>
    public static byte[] ComputeTextHash(string str, Encoding encoding)
    {
        byte[] md5Code = null;
        if (str != null)
        {
            if (encoding == null)
            {
                // Encoding.Default depends on the platform's default encoding, so non-ASCII text
                // can hash differently between environments.
                encoding = Encoding.Default;
            }
            using (MD5 md5 = MD5.Create())
                md5Code = md5.ComputeHash(encoding.GetBytes(str));
        }
        return md5Code;
    }

    /// <summary>
    /// 获取流MD5码的十六进制字符串
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    public static string ComputeStreamMd5(Stream stream)
    {
        return BinToHexString(ComputeStreamHash(stream));
    }

    /// <summary>
    /// 获取流MD5码
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    public static byte[] ComputeStreamHash(Stream stream)
    {
        byte[] md5Code = null;
        if (stream != null)
        {
            using (MD5 md5 = MD5.Create())
                md5Code = md5.ComputeHash(stream);
        }
        return md5Code;
    }

    /// <summary>
    /// 获取32位MD5码中间16位字符串
    /// </summary>
    /// <param name="md5CodeHex"></param>
    /// <returns></returns>
    public static string GetMd5Fragment(string md5CodeHex)
    {
        string relMD5 = null;
        if (md5CodeHex != null && md5CodeHex.Length == 32)
        {
            // Keeps characters 8 through 23 of the 32-character hex digest. Any other length
            // returns null.
            relMD5 = md5CodeHex.Substring(8, 16);
        }
        return relMD5;
    }

    /// <summary>
    /// 将二进制转成16进制的字符串方法
    /// </summary>
    /// <param name="bt"></param>
    /// <returns></returns>
    private static string BinToHexString(byte[] bt)
    {
        StringBuilder strb = new StringBuilder();
        if (bt != null)
        {
            foreach (var item in bt)
            {
                //16进制
                strb.Append(item.ToString("X2"));
            }
        }
        return strb.ToString();
    }

    #endregion
}
