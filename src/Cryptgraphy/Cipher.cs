/*
 * Encrypts and decrypts strings with Rijndael, deriving both the key and the IV through
 * Rfc2898DeriveBytes (PBKDF2) from a password and the fixed salt in Security. Encode and Decode
 * each call GenerateKey with the cipher's own key and block sizes, so the same password yields the
 * same key and IV on both sides and Decode can reverse Encode. Encode returns Base64 ciphertext of
 * the UTF-8 text. Errors are reported through isSucceed and an empty string rather than thrown.
 */
using System.Security.Cryptography;
using System.Text;
using Debug = UnityEngine.Debug;

namespace Cryptgraphy
{
    public class Cipher
    {
        internal static class Security
        {
            internal static readonly string SALT = "YOUR_SALT_HERE";
            internal static readonly string PASS = "YOUR_PASSWORD_HERE";
            internal static readonly int Iteration = 1000;
        }

        /// <summary>
        /// Sizes arrive in bits and are divided by 8. Key and IV come from one derivation stream,
        /// so with the default 256-bit key and 128-bit block the key is the first 32 bytes and the
        /// IV the next 16. Calling GetBytes in the other order would change both values and break
        /// decoding of data written earlier.
        /// </summary>
        internal static void GenerateKey(int keySize, out byte[] key, int blockSize, out byte[] iv, string pass = null)
        {
            byte[] salt = Encoding.UTF8.GetBytes(Security.SALT);
            // A null pass falls back to Security.PASS, so every caller that omits it shares one
            // key.
            var rfc2898 = new Rfc2898DeriveBytes(pass ?? Security.PASS, salt);
            rfc2898.IterationCount = Security.Iteration;

            key = rfc2898.GetBytes(keySize / 8);
            iv = rfc2898.GetBytes(blockSize / 8);
        }

        /// <summary>
        /// 暗号化する
        /// </summary>
        public static string Encode(out bool isSucceed, string source, string pass = null)
        {
            isSucceed = true;

            var rijndael = new RijndaelManaged();

            byte[] bKey, bIV;
            // Passing the cipher's own sizes makes the derived arrays the lengths that the Key and
            // IV setters accept.
            GenerateKey(rijndael.KeySize, out bKey, rijndael.BlockSize, out bIV, pass: pass);

            rijndael.Key = bKey;
            rijndael.IV = bIV;

            byte[] bEncIn = Encoding.UTF8.GetBytes(source);

            ICryptoTransform encryptor = null;
            encryptor = rijndael.CreateEncryptor();
            string result = string.Empty;
            try {
                byte[] bEncOut = encryptor.TransformFinalBlock(bEncIn, 0, bEncIn.Length);
                result = System.Convert.ToBase64String(bEncOut);
            }
            catch(System.Exception e) {
                Debug.LogWarning("FastPrefs Encode : Encoding failed!! ->\n" + e);
                isSucceed = false;
            }
            encryptor.Dispose();

            return result;
        }


        /// <summary>
        /// 復号する
        /// </summary>
        public static string Decode(out bool isSucceed, string source, string pass = null)
        {
            isSucceed = true;

            var rijndael = new RijndaelManaged();

            byte[] bKey, bIV;
            GenerateKey(rijndael.KeySize, out bKey, rijndael.BlockSize, out bIV, pass: pass);

            rijndael.Key = bKey;
            rijndael.IV = bIV;

            string result = string.Empty;
            try {
                // An invalid Base64 string throws here and reaches the outer catch, which returns
                // empty without logging.
                byte[] bDecIn = System.Convert.FromBase64String(source);
                using (ICryptoTransform decryptor = rijndael.CreateDecryptor()) {
                    try {
                        // A wrong password or damaged ciphertext normally fails the padding check
                        // here and is logged before isSucceed is cleared.
                        byte[] bDecOut = decryptor.TransformFinalBlock(bDecIn, 0, bDecIn.Length);
                        result = Encoding.UTF8.GetString(bDecOut);
                    }
                    catch (System.Exception e) {
                        Debug.LogWarning("FastPrefs Decode : Decoding failed!! ->\n" + e);
                        isSucceed = false;
                    }
                    
                }
            }catch {
                result = string.Empty;
                isSucceed = false;
            }

            return result;
        }
    }
}
