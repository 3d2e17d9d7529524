using Core.LocalisationResources;

namespace AlsaNix.Core.ViewModels
{
	/// <summary>
	/// Text keys the login, main and patient screens look up; each one is a key of
	/// <see cref="Text"/>.
	/// </summary>
	public static class Tooltips
	{
		public const string LoginUserIdHint = Text.Login.Userid.Hint;
		public const string LoginUserNameHint = Text.Login.Username.Hint;
		public const string LoginPasswordHint = Text.Login.Password.Hint;
		public const string LoginLoginButton = Text.Login.Loginbutton;
		public const string LoginVersion = Text.Login.Version;
		public const string LoginIdUnknown = Text.Login.Idunknown;
		public const string LoginNoInput = Text.Login.Noinput;
		public const string LoginExpired = Text.Login.Expired;
		public const string SearchHint = Text.Search.Hint;
		public const string LogTitle = Text.Log.Title;
		public const string MainSettingsLogout = Text.Mainsettings.Logout;
		public const string LogoutWarningMessage = Text.Logout.Warning.Message;
		public const string DialogYes = Text.Dialog.Yes;
		public const string DialogNo = Text.Dialog.No;
	}
}
