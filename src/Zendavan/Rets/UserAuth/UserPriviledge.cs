using System;

namespace Zendavan.Rets.UserAuth
{
	/// <summary>
	/// Values are bit flags; combine with bitwise OR and test with HasFlag.
	/// </summary>
	[Flags]
	public enum UserPrivilege : long
	{
		/// <summary>
		/// Zero, so None matches no flag and is the empty set.
		/// </summary>
		None				= 0x00000001 - 1,
		FreeUAName			= 0x00000001 << 0,
		MultipleServers     = 0x00000001 << 1,
        STP                 = 0x00000001 << 15,
		RunRetsServerList	= 0x00000001 << 2,
		/// <summary>
		/// The names the callers use for the flags above: a free user agent name is what
		/// administrative users get, more than two servers is what a paid user gets, and STP
		/// (the task password menu) is gated by EncryptData.
		/// </summary>
		Administrative		= FreeUAName,
		PaidUser			= MultipleServers,
		EncryptData			= STP,
    }
}
