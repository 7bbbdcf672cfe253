using System;

namespace Skins
{
    /// <summary>
    /// Author attribute
    /// </summary>
    class AuthorAttribute : System.Attribute
    {
        ///<summary>
        /// Create a new AuthorAttribute with the authors name
        ///</summary>
        ///<param name='authorName'>The name of the author</param>
        public AuthorAttribute(string authorName)
        {
        }
    }
}
