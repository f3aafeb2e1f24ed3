namespace BranoMex.Oxygene.VisualStudio.Prism.Example
{
	using System;
	using System.Collections.Generic;
	using System.Resources;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.OLE.Interop;
	using Constants = Microsoft.VisualStudio.OLE.Interop.Constants;

	/// <summary>
	/// Stand-in for the Visual Studio shell: the package's site, with the two services that Prism asks for.
	/// </summary>
	public class Shell : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IVsRegisterPriorityCommandTarget, ILocalRegistry
	{
		/// <summary>
		/// The hex values exceed int.MaxValue, so the casts need unchecked; these are the standard
		/// COM codes the names give.
		/// </summary>
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
		private uint lastCookie;

		/// <summary>
		/// The registered priority command targets, by cookie.
		/// </summary>
		public readonly SortedDictionary<uint, IOleCommandTarget> Targets = new SortedDictionary<uint, IOleCommandTarget>();

		/// <summary>
		/// The CLSIDs that the local registry holds.
		/// </summary>
		public readonly HashSet<Guid> Registered = new HashSet<Guid>();

		/// <summary>
		/// Answers only the two services in the class summary; any other GUID gets E_NOINTERFACE,
		/// which Package.GetService turns into null.
		/// </summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			if (guidService != typeof(SVsRegisterPriorityCommandTarget).GUID && guidService != typeof(SLocalRegistry).GUID)
			{
				return E_NOINTERFACE;
			}
			// GetIUnknownForObject adds a reference that the finally releases. The interface
			// pointer from QueryInterface carries its own reference, which the caller must
			// release.
			IntPtr unknown = Marshal.GetIUnknownForObject(this);
			try
			{
				return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
			}
			finally
			{
				Marshal.Release(unknown);
			}
		}

		/// <summary>
		/// Asks the priority command targets about a command, as Visual Studio does before its other targets.
		/// </summary>
		public int QueryStatus(Guid group, uint cmdID, out uint cmdf)
		{
			OLECMD[] cmds = { new OLECMD { cmdID = cmdID } };
			int hr = (int)Constants.OLECMDERR_E_NOTSUPPORTED;
			// Cookies only grow, so the sorted dictionary asks targets in the order they
			// registered. The first answer other than NOTSUPPORTED wins, including a failure code.
			// With no targets, the result is NOTSUPPORTED and cmdf 0.
			foreach (IOleCommandTarget target in Targets.Values)
			{
				if ((hr = target.QueryStatus(ref group, 1, cmds, IntPtr.Zero)) != (int)Constants.OLECMDERR_E_NOTSUPPORTED)
				{
					break;
				}
			}
			cmdf = cmds[0].cmdf;
			return hr;
		}

		#region IVsRegisterPriorityCommandTarget Members

		public int RegisterPriorityCommandTarget(uint dwReserved, IOleCommandTarget pCmdTrgt, out uint pdwCookie)
		{
			// The first cookie is 1, so 0 is never handed out.
			pdwCookie = ++lastCookie;
			Targets.Add(pdwCookie, pCmdTrgt);
			return VSConstants.S_OK;
		}

		public int UnregisterPriorityCommandTarget(uint dwCookie)
		{
			// An unknown cookie is ignored and still gives S_OK.
			Targets.Remove(dwCookie);
			return VSConstants.S_OK;
		}

		#endregion

		#region ILocalRegistry Members

		public int GetClassObjectOfClsid(ref Guid clsid, uint dwFlags, IntPtr lpReserved, ref Guid riid, out IntPtr ppvClassObject)
		{
			if (!Registered.Contains(clsid))
			{
				ppvClassObject = IntPtr.Zero;
				return REGDB_E_CLASSNOTREG;
			}
			// Only membership in Registered matters; the class object is an empty object, and the
			// caller owns the returned reference.
			ppvClassObject = Marshal.GetIUnknownForObject(new object());
			return VSConstants.S_OK;
		}

		public int CreateInstance(Guid clsid, object punkOuter, ref Guid riid, uint dwFlags, out IntPtr ppvObj)
		{
			ppvObj = IntPtr.Zero;
			return VSConstants.E_NOTIMPL;
		}

		public int GetTypeLibOfClsid(Guid clsid, out ITypeLib pptLib)
		{
			pptLib = null;
			return VSConstants.E_NOTIMPL;
		}

		#endregion
	}

	/// <summary>
	/// Does Visual Studio's part: loads Prism, reads its About box, asks about commands and closes it.
	/// Arguments: the VSStd2K command ids to ask about, and --registered CLSID for each class the local registry holds.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			Shell shell = new Shell();
			List<uint> ids = new List<uint>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--registered")
				{
					// The CLSID is the next argument. A trailing --registered throws
					// IndexOutOfRangeException, and a malformed GUID throws FormatException.
					shell.Registered.Add(new Guid(args[++i]));
				}
				else
				{
					// Any other argument must be a decimal command id, or uint.Parse throws.
					ids.Add(uint.Parse(args[i]));
				}
			}

			IVsPackage package = new PrismPackage();
			package.SetSite(shell);
			IVsInstalledProduct product = (IVsInstalledProduct)package;
			string text;
			uint id;
			product.OfficialName(out text);
			Console.WriteLine("Official name: " + text);
			product.ProductDetails(out text);
			Console.WriteLine("Details: " + text);
			product.ProductID(out text);
			Console.WriteLine("Product ID: " + text);
			product.IdIcoLogoForAboutbox(out id);
			// The logo resource is named by the icon id as decimal text. A missing resource makes
			// logo null, and Length then throws.
			byte[] logo = (byte[])new ResourceManager("VSPackage", typeof(PrismPackage).Assembly).GetObject(id.ToString());
			Console.WriteLine("Logo: icon {0}, {1} bytes", id, logo.Length);
			// This prints the returned HRESULT, not the splash id.
			Console.WriteLine("Splash: 0x{0:X8}", product.IdBmpSplash(out id));

			foreach (uint cmdID in ids)
			{
				uint cmdf;
				int hr = shell.QueryStatus(VSConstants.VSStd2K, cmdID, out cmdf);
				Console.WriteLine("Command {0}: 0x{1:X8} {2}", cmdID, hr, (OLECMDF)cmdf);
			}

			package.Close();
			// Shows whether Close unregistered the priority command target.
			Console.WriteLine("Priority command targets left after close: " + shell.Targets.Count);
		}
	}
}
