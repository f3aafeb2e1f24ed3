namespace BranoMex.Oxygene.Compiler
{
	/// <summary>
	/// The version of the Oxygene compiler.
	/// </summary>
	public class OxygeneVersion
	{
		/// <summary>
		/// Returns the compiler assembly's version as text.
		/// </summary>
		public string GetVersion()
		{
			// Version.ToString() gives all four parts, such as 3.0.0.0.
			return typeof(OxygeneVersion).Assembly.GetName().Version.ToString();
		}
	}
}
