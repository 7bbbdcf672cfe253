using System;
using System.Reflection;

namespace Imaging
{
	/// <summary>
	/// Static shortcuts for reflection calls that reach public and non-public instance members; the
	/// private constructor keeps the class from being instantiated.
	/// </summary>
	public class ReflectionInvoker
	{
		private ReflectionInvoker()
		{
		}

		/// <summary>
		/// Simplization for reflection invocation
		/// </summary>
		/// <param name="type">the type</param>
		/// <param name="target">the target</param>
		/// <param name="name">method name</param>
		/// <param name="args">arguments</param>
		/// <returns></returns>
		public static object CallMethod(Type type, object target, string name, object[] args)
		{
			// Only instance methods are searched, so a static method by this name is not found.
			// The target must be an instance of the type, and an exception thrown by the invoked
			// method reaches the caller wrapped in a TargetInvocationException.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Default;
			return type.InvokeMember(name, flags, null, target, args);
		}

		/// <summary>
		/// Simplization for reading an instance property by reflection
		/// </summary>
		/// <param name="type">the type</param>
		/// <param name="target">the target</param>
		/// <param name="name">property name</param>
		/// <param name="args">arguments</param>
		/// <returns></returns>
		public static object GetProperty(Type type, object target, string name, object[] args)
		{
			// Args are index arguments for an indexed property; pass null or an empty array for an
			// ordinary property.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.NonPublic;
			return type.InvokeMember(name, flags, null, target, args);
		}

		/// <summary>
		/// Simplization for writing an instance property by reflection
		/// </summary>
		/// <param name="type">the type</param>
		/// <param name="target">the target</param>
		/// <param name="name">property name</param>
		/// <param name="args">arguments</param>
		/// <returns></returns>
		public static object ColorConverter(Type type, object target, string name, object[] args)
		{
			// Despite its name, this writes an instance property: the new value is the last
			// element of args, after any index arguments.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.NonPublic;
			return type.InvokeMember(name, flags, null, target, args);
		}

		/// <summary>
		/// Simplization for writing an instance field by reflection
		/// </summary>
		/// <param name="type">the type</param>
		/// <param name="target">the target</param>
		/// <param name="name">field name</param>
		/// <param name="args">arguments</param>
		/// <returns></returns>
		public static object SetField(Type type, object target, string name, object[] args)
		{
			// For SetField, args must hold exactly one element, the value to store.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.SetField | BindingFlags.Public | BindingFlags.NonPublic;
			return type.InvokeMember(name, flags, null, target, args);
		}
	}
}
