using System;
using SkinnedControls;
using Bindings;
using Appearance;

namespace Rendering
{
	/// <summary>
	/// Creates a ApplicationDomain to load and revoke a skin.
	/// Pattern Singleton implemented because only one Skin File
	/// class per Skin Type is needed.
	/// </summary>
	[Author("Sample Author")]
	public partial class SkinRenderer: IDisposable
	{
		#region Members
		
		/// <summary>
		/// Base directory for skin assemblies when SoftphoneSettings.IsRegistered is false.
		/// Otherwise the executable's directory is used.
		/// </summary>
		private const string appDir = @"D:\Softphone\bin\Debug";
		/// <summary>
		/// The ToString() of this value names the domain, the assembly that is loaded and the DLL
		/// file, e.g. a type "Blue" loads "Blue" from "Blue.dll".
		/// </summary>
		private AllaVik.Skins.SkinType currentSkin;
		private IStyleApplier currentSkinHelper;
		private AppDomain skinDomain;
		private bool skinLoaded;
		/// <summary>
		/// Named Region masks kept by this host in this process. Unloading the skin domain does not
		/// clear them; only Dispose does.
		/// </summary>
		private System.Collections.Hashtable bitmapRegionList = new System.Collections.Hashtable();
		
		#endregion

		#region Singleton Implementation
		/// <summary>
		/// The hashtable of instances, one per skin
		/// type.
		/// </summary>
		private static System.Collections.Hashtable _skins = new System.Collections.Hashtable();

		/// <summary>
		/// Constructor receives the skin type to be loaded
		/// </summary>
		/// <param name="skinType">The Skin Type that the object is gonna handle</param>
		private SkinRenderer(AllaVik.Skins.SkinType skinType)
		{
			currentSkin = skinType;
			skinLoaded = false;
		}

		/// <summary>
		/// The one and only way of access the SkinFile
		/// </summary>
		/// <returns>The instance of the SkinFile</returns>
		public static SkinRenderer GetDefault()
		{
			return Get(SoftphoneSettings.Skin);
		}

		/// <summary>
		/// The one and only way of access the SkinFile. Instance
		/// is created if it doesn't already exist.
		/// </summary>
		/// <param name="skinType">The file containing the skin form or its resources</param>
		/// <returns>The instance of the SkinFile</returns>
		public static SkinRenderer Get(AllaVik.Skins.SkinType skinType)
		{
			// Returns the cached host for this skin type. A key present with a null value is
			// replaced by a new host.
			SkinRenderer instance = null;
			if (_skins.Contains(skinType))
				if (_skins[skinType] != null)
					return (SkinRenderer)_skins[skinType];
			
			instance = new SkinRenderer(skinType);
			if (_skins.Contains(skinType))
				_skins.Remove(skinType);
			
			_skins.Add(skinType, instance);
			return instance;
		}
		#endregion
		#region .NET Resource Wrappers
		
		/// <summary>
		/// A generic way to access a .net embedded resource content through the skin loaded.
		/// </summary>
		/// <param name="resource">The resource type desired</param>
		/// <returns>The resource as an object</returns>
		public object GetResource(Sequence resource)
		{
			// Every public wrapper follows this pattern: load the skin domain, make one call into
			// the helper, then release it in finally, so the domain is torn down even when the
			// call throws. When IsRegistered is true, FinalizeSkin does nothing and the domain
			// stays loaded between calls.
			object result;
			try
			{
				InitSkin();
				// If this call throws, the exception propagates after the finally and nothing is
				// returned.
				result = currentSkinHelper.GetResourceObject(resource);
			}
			finally
			{
				FinalizeSkin();
			}
			return result;
		}

		/// <summary>
		/// A generic way to access a file content as stream
		/// </summary>
		/// <param name="resource">The full path and file name of the resource</param>
		/// <returns>The file as a byte array</returns>
		public byte[] GetResourceBytes(string resource)
		{
			byte[] result;
			try
			{
				InitSkin();
				result = currentSkinHelper.GetResourceBytes(resource);
			}
			finally
			{
				FinalizeSkin();
			}
			return result;
		}

		/// <summary>
		/// Obtains the string value of the given key in the registry.
		/// </summary>
		/// <param name="key">The register key to be retrieved.</param>
		/// <returns>A string containing the data</returns>
		public string GetResourceString(Rank key)
		{
			string regString;
			try
			{
				InitSkin();
				regString = currentSkinHelper.GetResourceString(key);
			}
			finally
			{
				FinalizeSkin();
			}
			return regString;
		}

		#endregion
		#region Regions Wrappers
		/// <summary>
		/// Adds a masking region to the region collection
		/// </summary>
		/// <param name="regionName">The name of the region decorator</param>
		/// <param name="region">A mask</param>
		public void SetRegion(string regionName, System.Drawing.Region region)
		{
			// Remove-then-add replaces an existing entry, because Hashtable.Add throws on a
			// duplicate key.
			if (bitmapRegionList.Contains(regionName))
				bitmapRegionList.Remove(regionName);
			bitmapRegionList.Add(regionName, region);
		}

		/// <summary>
		/// Removes a masking region to the region collection
		/// </summary>
		/// <param name="regionName">The name of the region decorator</param>
		public void RemoveRegion(string regionName)
		{
			if (bitmapRegionList.Contains(regionName))
				bitmapRegionList.Remove(regionName);
		}

		/// <summary>
		/// Returns a mask associated to a key.
		/// </summary>
		/// <param name="regionName">The name of the previously masking region added</param>
		/// <returns>the mask region</returns>
		public System.Drawing.Region GetRegion(string regionName)
		{
			// An unknown name gives null, since the Hashtable indexer returns null for a missing
			// key.
			return (System.Drawing.Region)bitmapRegionList[regionName];
		}

		#endregion 
		#region Painting Wrappers
		/// <summary>
		/// Configures the form and all the children pointed in it receive and apply a
		/// particular design (Decorator) go each child.
		/// </summary>
		/// <param name="form">The Form to be decorated</param>
		public void ApplySkinToForm(SkinnedForm form)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToForm(form);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given button to receive a particular skin. It can
		/// be used to decorate any button independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="button">The button to be decorated</param>
		public void ApplyToButton(SkinnedButton button)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToButton(button);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given checkbox to receive a particular skin. It can
		/// be used to decorate any _checkbox independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="checkBox">The checkbox to be decorated</param>
		public void ApplyToCheckBox(SkinnedCheckBox checkBox)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToCheckBox(checkBox);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given label biState to receive a particular skin. It can
		/// be used to decorate any label biState independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="labelBiState">The label biState to be decorated</param>
		public void ApplyToLabel(BlinkingSkinLabel labelBiState)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToBiStateLabel(labelBiState);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given label to receive a particular skin. It can
		/// be used to decorate any label independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="labelEx">The label to be decorated</param>
		public void ApplyToLabelEx(SkinnedLabel labelEx)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToLabel(labelEx);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given levelMeter to receive a particular skin. It can
		/// be used to decorate any levelMeter independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="levelMeter">The levelMeter to be decorated</param>
		public void ApplyToLevelMeter(LevelMeter levelMeter)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToLevelMeter(levelMeter);
			}
			finally
			{
				FinalizeSkin();
			}
		}

		/// <summary>
		/// Configures a given trackBar to receive a particular skin. It can
		/// be used to decorate any trackBar independently of its container, giving it
		/// a grater flexibility.
		/// </summary>
		/// <param name="trackBar">The trackBar to be decorated</param>
		public void ApplyToTrackBar(SliderControl trackBar)
		{
			try
			{
				InitSkin();
				currentSkinHelper.ApplyToTrackBar(trackBar);
			}
			finally
			{
				FinalizeSkin();
			}
		}
		#endregion
		#region Skin Cache File management
		
		/// <summary>
		/// Releases all the skin that are beeing keept inside the SkinFile
		/// class.
		/// </summary>
		public void UnloadAll()
		{
			// Although this is an instance method, it acts on every cached host of every skin
			// type. After Clear, Get builds fresh hosts.
			foreach (SkinRenderer file in _skins.Values)
			{
				// Only hosts with a loaded skin are finalized. When IsRegistered is true,
				// FinalizeSkin returns early and their domains stay loaded.
				if (file.skinLoaded == true)
					file.FinalizeSkin();
			}
			_skins.Clear();
		}

		#endregion
		#region Virtual Domain
		/// <summary>
		/// Finalizes the skin file destroying the container of the skin
		/// making free all the connections to it and allowing it to be
		/// overwritten while it's applicationDomain is still active.
		/// </summary>
		private void FinalizeSkin()
		{
			// With IsRegistered true the domain is never unloaded here, so skinLoaded stays true
			// and InitSkin reuses the domain on every later call.
			if (SoftphoneSettings.IsRegistered)
				return;
			if (skinDomain != null)
			{
				#region Release the Skin and its domain
				// skinLoaded is reset together with the domain, so the next wrapper call builds a
				// new domain.
				AppDomain.Unload(skinDomain);
				skinDomain = null;
				skinLoaded = false;
				#endregion
			}
		}

		/// <summary>
		/// Initializes the skin file creating the ApplicationDomain to
		/// be used inside the SkinFile class.
		/// </summary>
		private void InitSkin()
		{
			// Reuses an already loaded domain instead of creating another one for each call.
			if (skinLoaded)
				return;
			string skinName = this.currentSkin.ToString();

			#region Create the application domain and initialize it
			AppDomainSetup ads = new AppDomainSetup();
			if (SoftphoneSettings.IsRegistered)
			{
				ads.ApplicationBase = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
				ads.ApplicationName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), this.currentSkin.ToString() + ".dll");
			}
			else
			{
                ads.ApplicationBase = appDir;
				ads.ApplicationName = System.IO.Path.Combine(appDir, this.currentSkin.ToString() + ".dll");
			}
			// SingleDomain loader optimization is applied to the new skin domain.
			ads.LoaderOptimization = LoaderOptimization.SingleDomain;
			#endregion
			#region Create and configure the skin domain
			skinDomain = AppDomain.CreateDomain(skinName, null, ads);
			if (skinDomain == null)
				throw new Exception("Skin not found");
			// Loads the assembly named after the skin type from ApplicationBase. It must contain a
			// type named Skins.Implementation that implements IStyleApplier.
			System.Reflection.Assembly skinAsm = skinDomain.Load(this.currentSkin.ToString());
			object o = skinAsm.CreateInstance("Skins.Implementation");
			// On either failure the new domain is unloaded before throwing (unless IsRegistered is
			// true), so a bad skin does not leave a domain behind.
			if (o == null)
			{
				FinalizeSkin();
				throw new Exception("Invalid " + this.currentSkin.ToString() + " Skin");
			}
			currentSkinHelper = o as IStyleApplier;
			if (currentSkinHelper == null)
			{
				FinalizeSkin();
				throw new Exception("Implementation Class inside Skin not found");
			}
			// Set last, so a failed load leaves skinLoaded false and the next call tries again.
			skinLoaded = true;
			#endregion
		}
		#endregion
		#region IDisposable Implementation
		/// <summary>
		/// Implementation of IDisposable pattern
		/// </summary>
		public void Dispose()
		{
			// Releases only this host's regions and domain. The instance stays in the static
			// table, and Get keeps returning it.
			bitmapRegionList.Clear();
			this.FinalizeSkin();
		}
		#endregion
	}
}
