namespace BranoMex.Oxygene.VisualStudio.Prism
{
	using System;
	using System.Reflection;
	using System.Diagnostics;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.ComponentModel.Design;
	using Microsoft.Win32;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.OLE.Interop;
	using BranoMex.Oxygene.Compiler;

/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	///
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell.
	///
	/// Please Register the package so you can use it: The skeleton contains an attribute
	/// (RegistrationAttribute) that registers the package with VS
	///
	/// In addition to the package attribute, the skeleton also contains the following attributes:
	///
	/// - ProvideLoadKeyAttribute: This attribute is used to provide the loading of a
	///	specific version of this package.
	/// </summary>
	#region Package Members
	[DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0")]
	[Guid(GuidList.guidPrismPkgString)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideLoadKey("Standard", "3.0", "BranoMex Oxygene - Prism Branding Package", "BranoMex Software, LLC ", 1)]
	[ObfuscationAttribute(Exclude=true)]
	#endregion
	public sealed class PrismPackage : Package, IVsInstalledProduct
	{
		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require
		/// any Visual Studio service because at this point the package object is created but
		/// not sited yet inside Visual Studio environment. The place to do all the other
		/// initialization is the Initialize method.
		/// </summary>
		public PrismPackage()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		#region Package Members

		/////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation
		#region Package Membersprivate 
		private uint dwPriCmdTargetCookie;
		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			Trace.WriteLine(string.Format(
				CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			// The base call runs first so the package is sited before services are requested
			// below.
			base.Initialize();

			// Register priority command target for PDDL suppression in wizards
			IVsRegisterPriorityCommandTarget registerPriority =
			  GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
			if (registerPriority != null)
			{
				PriorityCommandTarget commandTarget = new PriorityCommandTarget();
				// The cookie is the only handle for undoing this registration in Dispose, so it
				// must be kept in the field.
				registerPriority.RegisterPriorityCommandTarget(0, commandTarget, out dwPriCmdTargetCookie);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// A zero cookie means registration never happened or was already undone, so
			// unregistration is skipped. Clearing it afterwards keeps a second Dispose from
			// unregistering twice.
			if (dwPriCmdTargetCookie != 0)
			{
				IVsRegisterPriorityCommandTarget registerPriority =
				  GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
				if (registerPriority != null)
				{
					registerPriority.UnregisterPriorityCommandTarget(dwPriCmdTargetCookie);
					dwPriCmdTargetCookie = 0;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region IVsInstalledProduct Members

		public int IdBmpSplash(out uint pIdBmp)
		{
			// E_NOTIMPL tells the shell that no splash bitmap is supplied.
			pIdBmp = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int IdIcoLogoForAboutbox(out uint pIdIco)
		{
			pIdIco = 400;
			return VSConstants.S_OK;
		}

		public int OfficialName(out string pbstrName)
		{
			pbstrName = Resources.ProductName;
			return VSConstants.S_OK;
		}

		public int ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = Resources.ProductDescription;
			return VSConstants.S_OK;
		}

		public int ProductID(out string pbstrPID)
		{
			// The version string is computed again on every call rather than cached.
			pbstrPID = new OxygeneVersion().GetVersion();
			return VSConstants.S_OK;
		}

		#endregion
		#endregion
	}
	// Provides priority command target to prevent PDDLX (aka SetProjectName) from completing before VS knows the 
	// project file name.  PDDLX (or certain GPDs) will cause the project to be saved as 'Project1', instead of 
	// the actual name the user entered.
	internal class PriorityCommandTarget : IOleCommandTarget
	{
		private bool _importProjectFolderWizardInstalled = false;
		/// <summary>
		/// Detection runs once, when the target is created in Initialize, so the result stays fixed
		/// for the life of this target.
		/// </summary>
		internal PriorityCommandTarget()
		{
			ILocalRegistry lreg = Package.GetGlobalService(typeof(SLocalRegistry)) as ILocalRegistry;
			if (lreg != null)
			{
				// Search for PDDLX wizard def id to determine if its installed (Import Existing Project Folder Wizard)
				Guid importProjectFolderWizardDefId = new Guid("{81A1ED1C-76B9-4363-A838-F413FCCBB606}");
				Guid classId = typeof(IClassFactory).GUID;
				uint uiFactoryFlags = 1;
				IntPtr wizIFace = IntPtr.Zero;
				IntPtr unused = IntPtr.Zero;
				// Only whether a class object for this id exists matters; the pointer itself is
				// not used.
				int hr = lreg.GetClassObjectOfClsid(ref importProjectFolderWizardDefId, uiFactoryFlags, unused, ref classId, out wizIFace);
				if (ErrorHandler.Succeeded(hr))
				{
					// A success code with a null pointer still counts as not installed.
					if (wizIFace != IntPtr.Zero)
					{
						// The returned pointer carries a reference that must be released here,
						// since nothing else holds on to it.
						Marshal.Release(wizIFace);
						_importProjectFolderWizardInstalled = true;
					}
				}
			}
		}

		#region IOleCommandTarget Members 

		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			const uint SUPPORTED = (uint)OLECMDF.OLECMDF_SUPPORTED;
			const uint PROJNAMECHANGE = 385;
			bool unknownItemTemplate = true; // Always suppress
			bool addNewItemWizard = false; // Never suppress, but here for completeness
			bool addExistingItemWizard = false; // Never suppress, but here for completeness
			bool undoWithPendingCommands = false; // Never suppress, but here for completeness
			bool supportedCommand = false;

			// Only the first entry of prgCmds is examined; any further commands in the same call
			// are left untouched, and an empty array would throw here.
			OLECMD cmd = prgCmds[0];

			// PDDLX is suppressed unless the Import Project Folder wizard is installed.
			if ((pguidCmdGroup == VSConstants.VSStd2K) && (cmd.cmdID == PROJNAMECHANGE))
			{
				// If the import wizard is present, the project-name-change command is not claimed
				// and falls through to the unknown-group return below.
				if (!_importProjectFolderWizardInstalled)
				{
					supportedCommand = true;
				}
			}

			if (supportedCommand)
			{
				prgCmds[0].cmdf = SUPPORTED;
				// The other three flags are constant false, so a claimed command is reported only
				// as supported and invisible.
				if (unknownItemTemplate)
				{
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_INVISIBLE;
				}
				if (addNewItemWizard)
				{
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
				}
				if (addExistingItemWizard)
				{
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
				}
				if (undoWithPendingCommands)
				{
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_NINCHED;
				}
			}


			// Not one of our commands, forward along
			if (!supportedCommand)
			{
				// Returning the unknown-group code lets the shell pass the query on to the next
				// command target instead of treating it as handled here.
				return unchecked((int)0x80040100); //OLECMDERR_E_UNKNOWNGROUP
			}
			return VSConstants.S_OK;
		}

		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			// Should never get here, since we did not indicate we support any commands
			// in QueryStatus.
			return unchecked((int)0x80040100); //OLECMDERR_E_UNKNOWNGROUP
		}

		#endregion
	}
	/// <summary>
	/// Helper class that exposes all GUIDs used across VS Package.
	/// </summary>
	internal static class GuidList
	{
		public const string guidPrismPkgString = "1DAC0AEB-EB44-4012-9CDF-A00EBACCB594";
		public const string guidPrismCmdSetString = "8e684d4b-346b-4f27-9e31-405c864aba35";

		/// <summary>
		/// Built from the string constants so the Guid attribute and the runtime values always
		/// match.
		/// </summary>
		public static readonly Guid guidPrismPkg = new Guid(guidPrismPkgString);
		public static readonly Guid guidPrismCmdSet = new Guid(guidPrismCmdSetString);
	};


}
