using System;

namespace Prinonor.Common.Mono
{
	/// <summary>
	/// Tells the linker to keep the marked member, or with <see cref="AllMembers"/> every member
	/// of the marked type, even when it is only reached by reflection.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
	}
}
