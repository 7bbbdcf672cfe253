/*
 * Holds a user name, password, domain and server as strings behind getter and setter pairs. Submit
 * reads the fields when called, copies each into unmanaged UTF-16 memory, passes the four pointers
 * to Login, frees the copies and reports success.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Interop
{
  [global::Telephony.AuthorAttribute("Jordan Reyes")]
  public partial class LoginRequest
  {
    #region Properties

    private string userName;
    private string password;
    private string domain;
    private string server;

    [SpecialName]
    public string GetUserName()
    {
      return this.userName;
    }

    [SpecialName]
    public void SetUserName(string str)
    {
      this.userName = str;
    }

    [SpecialName]
    public string GetPassword()
    {
      return this.password;
    }

    [SpecialName]
    public void SetPassword(string str)
    {
      this.password = str;
    }

    [SpecialName]
    public string GetDomain()
    {
      return this.domain;
    }

    [SpecialName]
    public void SetDomain(string str)
    {
      this.domain = str;
    }

    [SpecialName]
    public string GetServer()
    {
      return this.server;
    }

    [SpecialName]
    public void SetServer(string str)
    {
      this.server = str;
    }

    #endregion

    #region Public Methods

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool Submit()
    {
      int result;
      // Each string becomes a null-terminated UTF-16 copy in COM task memory. A null field gives
      // IntPtr.Zero, so Login receives a null pointer for it.
      IntPtr userNamePtr = Marshal.StringToCoTaskMemUni(this.GetUserName());
      IntPtr serverPtr = Marshal.StringToCoTaskMemUni(this.GetServer());
      IntPtr domainPtr = Marshal.StringToCoTaskMemUni(GetDomain());
      IntPtr passwordPtr = Marshal.StringToCoTaskMemUni(this.GetPassword());
      result = this.Login((ushort*)userNamePtr.ToPointer(), (ushort*)serverPtr.ToPointer(), (ushort*)domainPtr.ToPointer(), (ushort*)passwordPtr.ToPointer());
      // The buffers are freed only after Login returns, so the pointers stay valid for the whole
      // call.
      Marshal.FreeCoTaskMem(userNamePtr);
      Marshal.FreeCoTaskMem(serverPtr);
      Marshal.FreeCoTaskMem(domainPtr);
      Marshal.FreeCoTaskMem(passwordPtr);
      // A Login result of 0 means success; any other value, such as 5, gives false.
      return (result == 0);  //retorna TRUE
    }
    #endregion

  }
}
