/*
 * Holds two internal static Hashtables that the assembly's code shares as global state.
 */
using System.Collections;

namespace App
{
    class Registry
    {
		static internal System.Collections.Hashtable Providers;
		static internal System.Collections.Hashtable Names;
	}
}
