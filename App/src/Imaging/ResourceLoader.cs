// Loads the pictures the controls ship as resources: a .resources set (baseName) in the assembly
// of the given type (this library when the type is null), entry name. A missing set or entry gives
// null, so a control falls back to drawing without the picture.
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace Imaging
{
	public class ResourceLoader
	{
		protected ResourceLoader() { }

		public static object GetObject(Type type, string baseName, string name)
		{
			Assembly asm = type != null ? type.Assembly : typeof(ResourceLoader).Assembly;
			try
			{
				ResourceManager rm = new ResourceManager(baseName, asm);
				return rm.GetObject(name);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		public static Bitmap LoadBitmap(Type type, string baseName, string name) { return GetObject(type, baseName, name) as Bitmap; }
		public static Bitmap GetBitmap(Type type, string baseName, string name) { return LoadBitmap(type, baseName, name); }
		public static Bitmap ReadBitmap(Type type, string baseName, string name) { return LoadBitmap(type, baseName, name); }
		public static Bitmap LoadBitmapFromResource(Type type, string baseName, string name) { return LoadBitmap(type, baseName, name); }
		public static Bitmap dgs(Type type, string baseName, string name) { return LoadBitmap(type, baseName, name); }
		public static Image GetImage(Type type, string baseName, string name) { return GetObject(type, baseName, name) as Image; }

		/// <summary>A bitmap whose frames are cut into an ImageStrip, with its transparent colour.</summary>
		public static Bitmap LoadBitmap(Type type, string baseName, string name, Color transparent)
		{
			Bitmap b = LoadBitmap(type, baseName, name);
			if (b != null && transparent != Color.Empty) b.MakeTransparent(transparent);
			return b;
		}
	}
}
