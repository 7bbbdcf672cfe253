namespace Rendering
{
	/// <summary>
	/// Base class for managed wrappers that own native handles.
	/// </summary>
	public abstract class DisposableBase : System.IDisposable
	{
		// This abstract class is used to avoid duplicae coppy of our interface. It is a managed handler class
		// that owns other handler class, each one dealing with a native handle.
		~DisposableBase ()
		{
			// The finalizer passes false, so on this path Dispose2 must not touch other managed
			// objects.
			Dispose2(false);
		}
		
		/// <summary>
		/// Dispose passes true and then suppresses finalization. Dispose can be called more than
		/// once, so Dispose2 must tolerate repeated calls.
		/// </summary>
		public void Dispose()
		{
			// Release the memory. If you don't release this memory, Garbbage Collector will do it for you.
			Dispose2(true);

			// Avoid calling the finalizer once the resources are released.
			System.GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Derived classes release their native handle here. It is called with true from Dispose
		/// and with false from the finalizer.
		/// </summary>
		protected abstract void Dispose2 (bool disposing);

		#region Constructor

		protected DisposableBase ()
		{
		}

		#endregion
	}
}
