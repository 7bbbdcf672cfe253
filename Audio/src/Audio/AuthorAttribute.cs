using System;

namespace Audio
{
    /// <summary>
    /// The author mark that Audio's classes carry ([Author("...")]). It sits in namespace Audio so
    /// that every Audio.* file finds it through its enclosing namespace; a public B.AuthorAttribute
    /// would make [Author] ambiguous in the AddressBookUi files that import both B and AddressBookUi (which
    /// has its own AuthorAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class AuthorAttribute : Attribute
    {
        private readonly string name;

        public AuthorAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return this.name; }
        }
    }
}
