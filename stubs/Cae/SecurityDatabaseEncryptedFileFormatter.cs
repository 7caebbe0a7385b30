// Stand-in for Cae.Security.SecurityDatabaseEncryptedFileFormatter<T>, the maker's reader of password-encrypted
// cs-config files. Written from its caller SecurityServices.CsConfigMgr: T is written as XML (XmlSerializer) and
// encrypted with AES-256-CBC under a key derived from the password (PBKDF2, SHA-256).
// File layout: salt (16 bytes), IV (16 bytes), cipher text.
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Cae.Security
{
    public class SecurityDatabaseEncryptedFileFormatter<T>
    {
        private const int Iterations = 10000;

        /// <summary>Reads the file; a wrong password or a damaged file throws.</summary>
        public T Deserialize(string path, SecureString password)
        {
            byte[] file = File.ReadAllBytes(path);
            byte[] salt = new byte[16], iv = new byte[16];
            System.Array.Copy(file, 0, salt, 0, 16);
            System.Array.Copy(file, 16, iv, 0, 16);
            using (Aes aes = CreateAes(password, salt, iv))
            using (var input = new MemoryStream(file, 32, file.Length - 32))
            using (var decrypted = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(decrypted);
            }
        }

        public void Serialize(string path, T graph, SecureString password)
        {
            byte[] salt = new byte[16], iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) { rng.GetBytes(salt); rng.GetBytes(iv); }
            using (Aes aes = CreateAes(password, salt, iv))
            using (var output = new FileStream(path, FileMode.Create))
            {
                output.Write(salt, 0, 16);
                output.Write(iv, 0, 16);
                using (var encrypted = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    new XmlSerializer(typeof(T)).Serialize(encrypted, graph);
                }
            }
        }

        private static Aes CreateAes(SecureString password, byte[] salt, byte[] iv)
        {
            Aes aes = Aes.Create();
            using (var kdf = new Rfc2898DeriveBytes(new NetworkCredential("", password).Password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                aes.Key = kdf.GetBytes(32);
            }
            aes.IV = iv;
            return aes;
        }
    }
}
