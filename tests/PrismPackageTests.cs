/*
 * Sites PrismPackage in the example Shell and checks what the package does through that site.
 * Siting registers exactly one priority command target, and Close removes it. The About box
 * strings and logo resource are read back, and command status is asked per case. Command status
 * depends on whether the shell's local registry holds the wizard CLSID.
 */
namespace BranoMex.Oxygene.VisualStudio.Prism.Tests
{
	using System;
	using System.Linq;
	using System.Resources;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.OLE.Interop;
	using Constants = Microsoft.VisualStudio.OLE.Interop.Constants;
	using BranoMex.Oxygene.VisualStudio.Prism.Example;
	using Xunit;

	/// <summary>
	/// Prism sited in the example's shell. One class: the global service provider is static.
	/// </summary>
	public class PrismPackageTests
	{
		/// <summary>
		/// The theory adds this CLSID to Shell.Registered, so GetClassObjectOfClsid succeeds for it
		/// instead of returning REGDB_E_CLASSNOTREG.
		/// </summary>
		private const string ImportProjectFolderWizard = "81A1ED1C-76B9-4363-A838-F413FCCBB606";

		[Fact]
		public void SitedRegistersOnePriorityCommandTargetAndClosedLeavesNone()
		{
			Shell shell = new Shell();
			IVsPackage package = new PrismPackage();
			package.SetSite(shell);
			Assert.Single(shell.Targets);
			Assert.Equal(VSConstants.S_OK, package.Close());
			Assert.Empty(shell.Targets);
		}

		[Fact]
		public void AboutBoxReadsTheResourcesAndTheCompilerVersion()
		{
			// The package is never sited here, so these values come without any service from a
			// shell.
			IVsInstalledProduct product = new PrismPackage();
			string name, details, id;
			uint logo, splash;
			product.OfficialName(out name);
			product.ProductDetails(out details);
			product.ProductID(out id);
			Assert.Equal(VSConstants.S_OK, product.IdIcoLogoForAboutbox(out logo));
			Assert.Equal("BranoMex Oxygene", name);
			Assert.Equal("BranoMex Oxygene - Prism Branding Package, by BranoMex Software, LLC", details);
			Assert.Equal("3.0.0.0", id);
			// The logo id is used as the resource name in the VSPackage resources, as Program
			// does.
			Assert.NotEmpty((byte[])new ResourceManager("VSPackage", typeof(PrismPackage).Assembly).GetObject(logo.ToString()));
			Assert.Equal(VSConstants.E_NOTIMPL, product.IdBmpSplash(out splash));
		}

		/// <summary>
		/// Only VSStd2K command 385 with the CLSID unregistered gives S_OK with
		/// SUPPORTED|INVISIBLE. Another id, another group or a registered CLSID gives
		/// OLECMDERR_E_NOTSUPPORTED.
		/// </summary>
		[Theory]
		[InlineData("1496A755-94DE-11D0-8C3F-00C04FC2AAE2", 385u, null, VSConstants.S_OK, OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE)]
		[InlineData("1496A755-94DE-11D0-8C3F-00C04FC2AAE2", 385u, ImportProjectFolderWizard, (int)Constants.OLECMDERR_E_NOTSUPPORTED, (OLECMDF)0)]
		[InlineData("1496A755-94DE-11D0-8C3F-00C04FC2AAE2", 386u, null, (int)Constants.OLECMDERR_E_NOTSUPPORTED, (OLECMDF)0)]
		[InlineData("5EFC7975-14BC-11CF-9B2B-00AA00573819", 385u, null, (int)Constants.OLECMDERR_E_NOTSUPPORTED, (OLECMDF)0)]
		public void OnlyPddlxIsSuppressedAndOnlyWithoutTheWizard(string group, uint cmdID, string registered, int hr, OLECMDF cmdf)
		{
			Shell shell = new Shell();
			if (registered != null)
			{
				shell.Registered.Add(new Guid(registered));
			}
			IVsPackage package = new PrismPackage();
			package.SetSite(shell);
			Guid guid = new Guid(group);
			uint answer;
			Assert.Equal(hr, shell.QueryStatus(guid, cmdID, out answer));
			// When no target answers, cmdf stays at the zero that Shell.QueryStatus put in its
			// OLECMD.
			Assert.Equal(cmdf, (OLECMDF)answer);
			// Exec of any of these commands is left unhandled by the single target.
			Assert.Equal((int)Constants.OLECMDERR_E_NOTSUPPORTED, shell.Targets.Values.Single().Exec(ref guid, cmdID, 0, IntPtr.Zero, IntPtr.Zero));
			package.Close();
		}
	}
}
