/*
 * Defines an application exception that carries a message and can optionally wrap the exception
 * that caused it.
 */
namespace Records 
{
    public class AppException : System.Exception 
    {
        public AppException(string msg) : base (msg) {}
        public AppException(string msg, System.Exception innerException) 
                                        : base (msg, innerException) {}
    }
}
