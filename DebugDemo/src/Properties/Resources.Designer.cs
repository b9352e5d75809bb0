namespace DebugDemo.Properties
{
	/// <summary>
	/// Strongly-typed access to Resources.resx, in the style the resource designer writes.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("DebugDemo.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Bitmap Breakpoint
		{
			get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Breakpoint"))); }
		}
	}
}
