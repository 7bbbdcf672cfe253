namespace Sip
{
	/// <summary>
	/// Status codes reported to the client.
	/// </summary>
	public enum SipStatusCode
	{
		//******************this are the client Erros
		/// <summary>
		/// Cliente flag
		/// </summary>
		Unspecified=0,

		/// <summary>
		/// Values are fixed numbers, so the members map directly to the numeric codes in responses.
		/// </summary>
		Provisional=101,

		TransportError=104,

		Queued=110,
		//********************are the errors from the server

		/// <summary>
		/// 4xx flag 
		/// </summary>
		BadRequest=400,
		/// <summary>
		/// Members after BadRequest count up from 400 in order: NotAcceptable is 406,
		/// RequestTimeout 408, ResourcePriorityUnsupported 417. Inserting a member shifts every
		/// later code.
		/// </summary>
		Unauthorized,
		PaymentRequired,
		Forbidden,
		NotFound,
		MethodNotAllowed,
		NotAcceptable,
		ProxyAuthRequired,
		RequestTimeout,
		Conflict,
		Gone,
		LengthRequired,
		PreconditionFailed,
		RequestEntityTooLarge,
		RequestUriTooLong,
		UnsupportedMediaType,
		UnsupportedUriScheme,
		ResourcePriorityUnsupported,
		//****************5xx servers errors
		ServerError=500,
		/// <summary>
		/// These count up from 500: NotImplemented is 501 through VersionNotSupported at 505.
		/// </summary>
		NotImplemented,
		BadGateway,
		ServiceUnavailable,
		GatewayTimeout,
		VersionNotSupported,

		Unrecognized=999

	}
}
