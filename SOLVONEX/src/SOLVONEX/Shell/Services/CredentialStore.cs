using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace SOLVONEX.Shell.Services
{
    /// <summary>
    /// Holds the decrypted credentials as SecureStrings.
    /// </summary>
    public static class CredentialStore
    {
        private const string EncryptionKey = "<ENCRYPTION_KEY>";

        private const string EncryptionIV = "<ENCRYPTION_IV>";

        private const string EncryptedPassword = "<ENCRYPTED_PASSWORD_BASE64>";

        private const string EncryptedUserName = "<ENCRYPTED_USER_NAME_BASE64>";

        private const string EncryptedAuxiliarySecret = "<ENCRYPTED_AUXILIARY_SECRET_BASE64>";

        private static readonly SecureString _password = new SecureString();

        private static readonly SecureString _userName = new System.Security.SecureString();

        private static readonly SecureString _auxiliarySecret = new SecureString();

        static CredentialStore()
        {
            void DecryptStringAES(System.Security.SecureString secureString, byte[] cipherText)
            {
                using (var aesAlg = Aes.Create())
                {
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.Key = Encoding.ASCII.GetBytes(EncryptionKey);
                    aesAlg.IV = Encoding.ASCII.GetBytes(EncryptionIV);

                    byte[] decryptedBytes;
                    using (var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                    {
                        decryptedBytes = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);
                        var txt = Encoding.UTF8.GetString(decryptedBytes);
                        for (int i = 0; i < txt.Length; i++)
                        {
                            var c = txt[i];
                            secureString.AppendChar(c);
                        }
                        secureString.MakeReadOnly();
                    }
                }
            }

            DecryptStringAES(_password, Convert.FromBase64String(EncryptedPassword));
            DecryptStringAES(_userName, Convert.FromBase64String(EncryptedUserName));
            DecryptStringAES(_auxiliarySecret, Convert.FromBase64String(EncryptedAuxiliarySecret));
        }

        /// <summary>
        /// Converts a SecureString to string.
        /// Uses Marshalling and the allocation override for maximum security.
        /// </summary>
        private static string ToPlainString(System.Security.SecureString s)
        {
            IntPtr stringPointer = IntPtr.Zero;

            try
            {
                stringPointer = Marshal.SecureStringToGlobalAllocUnicode(s);
                return Marshal.PtrToStringUni(stringPointer);
            }
            finally
            {
                // This line is critical
                Marshal.ZeroFreeGlobalAllocUnicode(stringPointer);
            }
        }

        public static string GetPassword()
        {
            return ToPlainString(_password);
        }

        public static string GetUserName()
        {
            return ToPlainString(_userName);
        }

        public static string GetAuxiliarySecret()
        {
            return ToPlainString(_auxiliarySecret);
        }
    }
}
