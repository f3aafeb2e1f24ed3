// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell): only the members
// that PrismPackage calls. The served Microsoft.VisualStudio.Shell.15.0 loads WPF when a package is sited,
// and WPF doesn't run here.
namespace Microsoft.VisualStudio.Shell
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.Shell.Interop;
	using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

	/// <summary>
	/// Base class of a package: Visual Studio sites it through IVsPackage and closes it again.
	/// </summary>
	public abstract class Package : IVsPackage, IDisposable
	{
		private static IOleServiceProvider globalProvider;
		private IOleServiceProvider provider;

		#region IVsPackage Members

		public int SetSite(IOleServiceProvider psp)
		{
			provider = globalProvider = psp;
			Initialize();
			return VSConstants.S_OK;
		}

		public int QueryClose(out int pfCanClose)
		{
			pfCanClose = 1;
			return VSConstants.S_OK;
		}

		public int Close()
		{
			Dispose(true);
			return VSConstants.S_OK;
		}

		public int GetAutomationObject(string pszPropName, out object ppDisp)
		{
			ppDisp = null;
			return VSConstants.E_NOTIMPL;
		}

		public int CreateTool(ref Guid rguidPersistenceSlot) { return VSConstants.E_NOTIMPL; }

		public int ResetDefaults(uint grfFlags) { return VSConstants.E_NOTIMPL; }

		public int GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) { return VSConstants.E_NOTIMPL; }

		#endregion

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Called right after the package is sited.
		/// </summary>
		protected virtual void Initialize() { }

		protected virtual void Dispose(bool disposing) { }

		/// <summary>
		/// Asks the package's site for a service; null when there is no site or no such service.
		/// </summary>
		protected object GetService(Type serviceType)
		{
			return QueryService(provider, serviceType);
		}

		/// <summary>
		/// Asks the latest sited package's site for a service; null when there is none.
		/// </summary>
		public static object GetGlobalService(Type serviceType)
		{
			return QueryService(globalProvider, serviceType);
		}

		private static object QueryService(IOleServiceProvider site, Type serviceType)
		{
			Guid service = serviceType.GUID;
			Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
			IntPtr pointer;
			if (site == null || site.QueryService(ref service, ref unknown, out pointer) != VSConstants.S_OK || pointer == IntPtr.Zero)
			{
				return null;
			}
			try
			{
				return Marshal.GetObjectForIUnknown(pointer);
			}
			finally
			{
				Marshal.Release(pointer);
			}
		}
	}

	/// <summary>
	/// These attributes drop their arguments, unlike the library's, which keep them for writing the
	/// package's registration.
	/// </summary>
	public sealed class DefaultRegistryRootAttribute : Attribute
	{
		public DefaultRegistryRootAttribute(string root) { }
	}

	public sealed class PackageRegistrationAttribute : Attribute
	{
		public bool UseManagedResourcesOnly { get; set; }
	}

	public sealed class ProvideLoadKeyAttribute : Attribute
	{
		public ProvideLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, short resourceId) { }
	}
}

namespace Microsoft.VisualStudio
{
	using System;

	public static class VSConstants
	{
		public const int S_OK = 0;
		public const int E_NOTIMPL = unchecked((int)0x80004001);

		public static readonly Guid VSStd2K = new Guid("1496A755-94DE-11D0-8C3F-00C04FC2AAE2");
	}

	public static class ErrorHandler
	{
		public static bool Succeeded(int hr)
		{
			return hr >= 0;
		}
	}
}
