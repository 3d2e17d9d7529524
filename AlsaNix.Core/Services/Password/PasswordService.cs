/*
 * Holds one staff id and that staff member's password in memory, with the password kept encrypted
 * and the device's unique id passed as the crypt password. StorePassword sets the pair,
 * CheckPasswordAndStaffId decrypts and compares it, and ClearPassword resets both to null.
 */
using Prinonor.Common;
using Prinonor.Common.Types.DeviceInfo;

namespace AlsaNix.Core.Services.Password
{
	public class PasswordService : IPasswordService
	{
		private readonly ICryptService _cryptService;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private string _staffId;
		private string _storedPassword;

		public PasswordService(ICryptService cryptService, IDeviceInfoProvider deviceInfoProvider)
		{
			_cryptService = cryptService.NotNull();
			_deviceInfoProvider = deviceInfoProvider.NotNull();
		}

		/// <summary>
		/// A null password never passes. After ClearPassword, calling with (null, null) makes both
		/// the id and the password comparisons true, so only the null check rejects it.
		/// </summary>
		public bool CheckPasswordAndStaffId(string password, string staffId)
		{
			var staffIdCorrect = staffId == _staffId;
			var weHaveAPassword = password is object;
			var passwordIsGood = RetrievePassword() == password;
			return staffIdCorrect && weHaveAPassword && passwordIsGood;
		}

		public string RetrievePassword()
		{
			if (_storedPassword is null)
			{
				return null;
			}

			// The same device id used in StorePassword is needed here, or decryption will not give
			// back the stored text.
			var randomDeviceId = _deviceInfoProvider.UniqueDeviceId;
			var decryptedPassword = _cryptService.SimpleDecryptWithPassword(_storedPassword, randomDeviceId);
			return decryptedPassword;
		}

		public void StorePassword(string password, string staffId)
		{
			// Each call replaces the previous staff id and password as a pair.
			_staffId = staffId;
			var randomDeviceId = _deviceInfoProvider.UniqueDeviceId;
			var encryptedPassword = _cryptService.SimpleEncryptWithPassword(password, randomDeviceId);
			_storedPassword = encryptedPassword;
		}

		public void ClearPassword()
		{
			_storedPassword = null;
			_staffId = null;
		}
	}
}
