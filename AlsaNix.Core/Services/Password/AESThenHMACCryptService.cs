using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AlsaNix.Core.Services.Password
{
	/// <summary>
	/// Authenticated encryption with a password: AES-CBC encrypts the message, then HMAC-SHA256
	/// signs the non-secret payload, both salts, the IV and the ciphertext. The AES and HMAC keys
	/// are derived from the password by PBKDF2, each with its own random salt. The base64 result
	/// holds [non-secret payload][crypt salt][auth salt][IV][ciphertext][tag].
	/// </summary>
	public class AESThenHMACCryptService : ICryptService
	{
		private const int SaltBytes = 8;
		private const int KeyBytes = 32;
		private const int IvBytes = 16;
		private const int TagBytes = 32;
		private const int Iterations = 10000;

		public string SimpleEncryptWithPassword(string secretMessage, string password, byte[] nonSecretPayload = null)
		{
			var cryptSalt = RandomNumberGenerator.GetBytes(SaltBytes);
			var authSalt = RandomNumberGenerator.GetBytes(SaltBytes);

			using (var aes = Aes.Create())
			{
				aes.Key = DeriveKey(password, cryptSalt);
				var cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(secretMessage), aes.IV);

				var message = (nonSecretPayload ?? new byte[0]).Concat(cryptSalt).Concat(authSalt).Concat(aes.IV).Concat(cipherText).ToArray();
				var tag = HMACSHA256.HashData(DeriveKey(password, authSalt), message);
				return Convert.ToBase64String(message.Concat(tag).ToArray());
			}
		}

		/// <summary>
		/// Returns null when the message was not made with this password or was altered.
		/// </summary>
		public string SimpleDecryptWithPassword(string encryptedMessage, string password, int nonSecretPayloadLength = 0)
		{
			var message = Convert.FromBase64String(encryptedMessage);
			var ivStart = nonSecretPayloadLength + 2 * SaltBytes;
			var cipherStart = ivStart + IvBytes;
			var tagStart = message.Length - TagBytes;
			if (tagStart < cipherStart)
				return null;

			var authSalt = message.AsSpan(nonSecretPayloadLength + SaltBytes, SaltBytes).ToArray();
			var tag = HMACSHA256.HashData(DeriveKey(password, authSalt), message.AsSpan(0, tagStart));
			if (!CryptographicOperations.FixedTimeEquals(tag, message.AsSpan(tagStart)))
				return null;

			using (var aes = Aes.Create())
			{
				aes.Key = DeriveKey(password, message.AsSpan(nonSecretPayloadLength, SaltBytes).ToArray());
				var plainText = aes.DecryptCbc(message.AsSpan(cipherStart, tagStart - cipherStart), message.AsSpan(ivStart, IvBytes));
				return Encoding.UTF8.GetString(plainText);
			}
		}

		private static byte[] DeriveKey(string password, byte[] salt)
			=> Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, KeyBytes);
	}
}
