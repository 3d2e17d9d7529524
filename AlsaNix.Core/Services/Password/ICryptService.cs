/*
 * Password-based string encryption that takes an optional byte payload when encrypting and a
 * payload length when decrypting.
 */
namespace AlsaNix.Core.Services.Password
{
	public interface ICryptService
	{
		string SimpleEncryptWithPassword(string secretMessage, string password, byte[] nonSecretPayload = null);

		string SimpleDecryptWithPassword(string encryptedMessage, string password, int nonSecretPayloadLength = 0);
	}
}
