using System;
using System.Security.Cryptography;
using System.Text;

namespace ViewPoint.Util
{
  /// <summary>
  /// Encrypts the log-on fields before the page posts them.
  /// </summary>
  public static class ViewPointHelper
  {
    /// <summary>
    /// Makes a 256-bit AES key from a passphrase: the SHA-256 hash of its UTF-8 bytes.
    /// </summary>
    public static byte[] GetIt( string passphrase )
    {
      SHA256Managed sha = new SHA256Managed();
      return sha.ComputeHash( Encoding.UTF8.GetBytes( passphrase ) );
    }

    /// <summary>
    /// Encrypts a text with AES (CBC, PKCS7) under the key from GetIt, and returns Base64 of
    /// a fresh random IV followed by the cipher text.
    /// </summary>
    public static string DoIt( byte[] key, string text )
    {
      AesManaged aes = new AesManaged();
      aes.Key = key;
      aes.GenerateIV();
      byte[] plain = Encoding.UTF8.GetBytes( text );
      byte[] cipher = aes.CreateEncryptor().TransformFinalBlock( plain, 0, plain.Length );

      byte[] result = new byte[ aes.IV.Length + cipher.Length ];
      Buffer.BlockCopy( aes.IV, 0, result, 0, aes.IV.Length );
      Buffer.BlockCopy( cipher, 0, result, aes.IV.Length, cipher.Length );
      return Convert.ToBase64String( result );
    }
  }
}
