using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Captures;
using Codes;
using Contracts;
using Records;
using Streams;
using Styles;
using Xunit;

namespace Softphone.Tests.SkinnedControls005
{
	/// <summary>
	/// The access token wrappers of 005 (Styles, Codes) on the stubs/win32 stand-in, which names
	/// a process's user and groups by their Unix ids (S-1-22-1-uid, S-1-22-2-gid).
	/// </summary>
	public class AccessTokenTests
	{
		private const Categories TokenQuery = Categories.Access8;

		public AccessTokenTests()
		{
			Win32StandIn.Load();
		}

		private static string StatusId(string field)
		{
			foreach (string line in File.ReadAllLines("/proc/self/status"))
				if (line.StartsWith(field + ":"))
					return line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[2];
			throw new InvalidOperationException(field);
		}

		[Fact]
		public void ProcessTokenNamesItsUserAndGroups()
		{
			using (ProcessHandle token = ProcessHandle.Open(Process.GetCurrentProcess().Id, TokenQuery))
			{
				Assert.NotNull(token);
				string user = "S-1-22-1-" + StatusId("Uid");
				string group = "S-1-22-2-" + StatusId("Gid");
				Assert.Equal(user, token.Source.ToString());
				Assert.Equal(user, token.Owner.ToString());
				Assert.Equal(group, token.PrimaryGroup.ToString());
				TokenGroups groups = token.Groups;
				Assert.Equal(group, groups[0].ToString());
				Assert.Equal(Role.Role1, token.TokenType);
				Assert.False(token.IsRestricted);
				Assert.Equal("User32", token.TokenSource.Name);
				SessionInfo statistics = token.Statistics;
				Assert.Equal((uint) groups.Count, statistics.Digest);
				Assert.Equal(DateTime.MaxValue, statistics.Created);
				Assert.Equal(0, token.Privileges.Count);
			}
		}

		[Fact]
		public void DefaultDaclAllowsTheUserAndSystem()
		{
			using (ProcessHandle token = ProcessHandle.Open(Process.GetCurrentProcess().Id, TokenQuery))
			{
				SecurityIdentifier dacl = token.DefaultDacl;
				Assert.Equal(2, dacl.Count);
				Assert.IsType<SharedHandle>(dacl[0]);
				Assert.True(dacl[0].Allowed);
				Assert.Equal(token.Source.ToString(), dacl[0].Principal.ToString());
				Assert.Equal(Layouts.Bounds.Flag17, dacl[0].AccessMask);
				Assert.Equal("S-1-5-18", dacl[1].Principal.ToString());
			}
		}

		[Fact]
		public void EnablingAPrivilegeTheTokenLacksThrowsNotAllAssigned()
		{
			using (ProcessHandle token = ProcessHandle.Open(Process.GetCurrentProcess().Id, TokenQuery))
			{
				// SeDebugPrivilege (LUID 20), enabled (2): AdjustTokenPrivileges succeeds but sets
				// ERROR_NOT_ALL_ASSIGNED, which AccessTokenBase must raise.
				TimeStamp debug = new TimeStamp();
				debug.Stamp = 20;
				Win32Exception error = Assert.Throws<Win32Exception>(() => token.EnablePrivilege(new Privilege(debug, 2)));
				Assert.Equal(1300, error.NativeErrorCode);
			}
		}

		[Fact]
		public void MissingProcessGivesNoHandleOrThrows()
		{
			int pid = int.MaxValue - 1;
			Assert.Null(ProcessHandle.Open(pid, TokenQuery));
			Win32Exception error = Assert.Throws<Win32Exception>(() => new ProcessHandle(pid, TokenQuery));
			Assert.Equal(87, error.NativeErrorCode);
		}

		[Fact]
		public void ThreadWithoutImpersonationHasNoToken()
		{
			// The main thread's id is the process id.
			int tid = Process.GetCurrentProcess().Id;
			Assert.False(ThreadToken.HasToken(tid));
			Assert.Null(ThreadToken.Open(tid, TokenQuery));
			TokenException error = Assert.Throws<TokenException>(() => new ThreadToken(tid, TokenQuery));
			Assert.Equal("No token on thread " + tid, error.Message);
		}
	}
}
