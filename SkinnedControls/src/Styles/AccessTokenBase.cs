using System;
using System.Runtime.InteropServices;
using Rendering;
using Captures;
using Options;
using Records;
using Bindings;
using Appearance;
using Interop;
using Streams;

namespace Styles
{
	/// <summary>
	/// Basic class that wraps all the methods to manipulate a handle and a access token
	/// </summary>
	public abstract unsafe class AccessTokenBase : DisposableBase
	{
		/// <summary>
		/// Token handle owned by this object and closed in Dispose2.
		/// </summary>
		private IntPtr _handle;
		#region Properties

		public System.Runtime.InteropServices.HandleRef Handle
		{
			// HandleRef keeps this object reachable during the native call, so the finalizer
			// cannot close the handle mid-call.
			get {return new HandleRef(this, this._handle);}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Use this constructor to create a new access token based on another access token
		/// </summary>
		/// <param name="handle">The process from which to access the other process, through the related handle.</param>
		protected internal AccessTokenBase (IntPtr handle)
		{
			this._handle = handle;
		}
		#endregion
		#region Disposal

		protected override void Dispose2 (bool disposing)
		{
			if (_handle != IntPtr.Zero)
			{
				// This is used to free all the resources.
				int gotRet = NativeMethods.CloseHandle(_handle);
				// The field is cleared only when CloseHandle succeeds. On failure it stays set,
				// and a later Dispose tries again.
				if (gotRet != 0)
					_handle = IntPtr.Zero;
			}
		}
		#endregion
		#region Access Token

		/// <summary>
		/// Two-call pattern: the first call passes no buffer only to learn the required size, and
		/// the second fills a buffer of that size.
		/// </summary>
		private HandleInfo GetTokenInfo (Channel TokenInformationClass)
		{
			uint tkLength;
			int got = NativeMethods.GetTokenInformation(this._handle, TokenInformationClass, IntPtr.Zero, 0, out tkLength);

			switch (Marshal.GetLastWin32Error())
			{
				// A zero last error after a call given no buffer is treated as unexpected.
				case 0:
				{
					throw new ArgumentException ("Unexpected error code returned by GetTokenInformation");
				}
				// For this error the buffer is sized to one uint, 4 bytes.
				case 24:
				{
					// ERROR_BAD_LENGTH
					tkLength = (uint) Marshal.SizeOf (typeof (uint));
					break;
				}
				case 122:
				{
					// ERROR_INSUFFICIENT_BUFFER
					break;
				}
				default:
				{
					// If ThrowLastWin32Error returns instead of throwing, null is returned.
					NativeMethods.ThrowLastWin32Error ();
					return null;
				}
			}

			HandleInfo  hi = new HandleInfo (tkLength);
			try
			{
				// If the second call fails, the buffer is disposed before rethrowing. On success
				// the caller owns hi and frees it with using.
				got = NativeMethods.GetTokenInformation(this._handle, TokenInformationClass, hi.Handle, hi.Length, out tkLength);
				NativeMethods.ThrowIfZero (got);
			}
			catch
			{
				hi.Dispose ();
				throw;
			}

			return hi;
		}

		public SecurityIdentifier DefaultDacl
		{
			get
			{
				// Each property fetches a fresh buffer that is freed when its using block ends, so
				// the returned value must not keep pointing into it.
				using (HandleInfo info = GetTokenInfo (Channel.Step6))
				{
					WindowHandle native = (WindowHandle) Marshal.PtrToStructure (info.Handle, typeof (WindowHandle));
					return new SecurityIdentifier (native.Handle2);
				}
			}
		}

		public TokenGroups Groups
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step2))
				{
					return new TokenGroups (info);
				}
			}
		}

		public PrivilegeSet Privileges
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step3))
				{
					return new PrivilegeSet (info);
				}
			}
		}

		public Codes.Variant ImpersonationLevel
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step9))
				{
					// The first 32 bits of the buffer are read as the level.
					uint level = (uint) Marshal.ReadInt32 (info.Handle);
					return (Codes.Variant) level;
				}
			}
		}

		public Sid Owner
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step4))
				{
					Token owner = (Token) Marshal.PtrToStructure (info.Handle, typeof (Token));
					return new Sid (owner.Handle3);
				}
			}
		}

		public Sid PrimaryGroup
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step5))
				{
					Layouts.Handle grp = (Layouts.Handle) Marshal.PtrToStructure (info.Handle, typeof (Layouts.Handle));
					return new Sid (grp.Value);
				}
			}
		}

		public uint SessionId
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step12))
				{
					return (uint) Marshal.ReadInt32 (info.Handle);
				}
			}
		}

		public TokenSourceInfo TokenSource
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step7))
				{
					return new TokenSourceInfo (info.Handle);
				}
			}
		}

		public SessionInfo Statistics
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step10))
				{
					return new SessionInfo (info.Handle);
				}
			}
		}

		public Codes.Role TokenType
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step8))
				{
					uint type = (uint) Marshal.ReadInt32 (info.Handle);
					return (Codes.Role) type;
				}
			}
		}

		public Sid Source
		{
			get
			{
				using (HandleInfo info = GetTokenInfo (Channel.Step1))
				{
					Wrapper user = (Wrapper) Marshal.PtrToStructure (info.Handle, typeof (Wrapper));
					return new Sid (user.Inner.Sid);
				}
			}
		}

		public bool IsRestricted
		{
			get
			{
				// Clear the last windows error
				NativeMethods.SetLastError (0);

				// Retrieves a value that indicates whether the token contains restricting SIDs
				int got = NativeMethods.IsTokenRestricted(this._handle);

				// SetLastError(0) beforehand means a nonzero last error here comes from
				// IsTokenRestricted. Only then is a zero result treated as failure; zero with no
				// error means not restricted.
				if (Marshal.GetLastWin32Error () != 0)
					NativeMethods.ThrowIfZero (got);

				return !(got == 0);
			}
		}

		/// <summary>
		/// Builds a set holding only this privilege and applies it. DisableAllPrivileges is passed
		/// as 0, so the token's other privileges are left as they are.
		/// </summary>
		public void EnablePrivilege (Privilege privilege)
		{
			PrivilegeSet privilegeTL = new PrivilegeSet();
			privilegeTL.AddPriviledge(privilege);
			SetTokenPrivileges(privilegeTL);
		}

		private void SetTokenPrivileges (PrivilegeSet privileges)
		{
			this.SetAccessTokenPrivilege(privileges);
		}


		private void SetAccessTokenPrivilege(PrivilegeSet privileges)
		{
			byte [] bytes = privileges.GetPriviledgeBytes();
			// The array is pinned so the native call gets a stable pointer. An empty array makes
			// bytes[0] throw.
			fixed(byte* pB = &(bytes[0]))
			{
				NativeMethods.SetLastError (0);

				uint retLen;
				// The previous-state buffer is null with length 0, so the old privilege state is
				// not returned.
				int got = NativeMethods.AdjustTokenPrivileges(
					this._handle,
					0,
					(IntPtr)pB,
					0,
					IntPtr.Zero,
					out retLen);

				// A nonzero return alone is not taken as success. Last error 1300 is also raised
				// as an exception.
				NativeMethods.ThrowIfZero (got);

				// Check status code to know if everything's been done successfully
				if (Marshal.GetLastWin32Error () == 1300)
					NativeMethods.ThrowLastWin32Error ();
			}
		}
		#endregion
	}
}
