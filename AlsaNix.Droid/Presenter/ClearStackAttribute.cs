using System;

namespace AlsaNix.Droid.Presenter
{
	/// <summary>
	/// Starting the marked activity clears the back stack, so back cannot return to the screens
	/// before it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ClearStackAttribute : Attribute
	{
	}
}
