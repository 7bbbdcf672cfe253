namespace Interop
{
    /// <summary>
    /// The other half of LoginRequest: Login, which Submit calls with the account as
    /// null-terminated UTF-16 buffers. In the original it sat in the mixed-mode image and handed
    /// the account to the native SIP engine; here it hands it to the engine that stands in for it
    /// (Telephony.PhoneEngine, stubs/engine). The engine registers asynchronously and reports the
    /// outcome through the PhoneEventSource attached to it (the Registration event).
    /// </summary>
    public partial class LoginRequest
    {
        /// <summary>
        /// Returns 0 when the engine accepted the account and started registering, which Submit
        /// turns into true; any other value means the account was refused (no user name or no
        /// server) and Submit returns false.
        /// </summary>
        private unsafe int Login(ushort* user, ushort* server, ushort* domain, ushort* password)
        {
            return global::Telephony.PhoneEngine.Current.Login(
                ReadString(user), ReadString(server), ReadString(domain), ReadString(password));
        }

        /// <summary>
        /// A null buffer (Submit passes one for a null field) reads as null.
        /// </summary>
        private static unsafe string ReadString(ushort* text)
        {
            return text == null ? null : new string((char*)text);
        }
    }
}
