using System;

namespace Zendavan.Rets.UserAuth
{
	/// <summary>
	/// Values are bit flags; combine with bitwise OR and test with HasFlag.
	/// </summary>
	[Flags]
	public enum UserPriviledge : long
	{
		/// <summary>
		/// Zero, so None matches no flag and is the empty set.
		/// </summary>
		None				= 0x00000001 - 1,
		FreeUAName			= 0x00000001 << 0,
		MultipleServers     = 0x00000001 << 1,
        STP                 = 0x00000001 << 15,
    }
}
