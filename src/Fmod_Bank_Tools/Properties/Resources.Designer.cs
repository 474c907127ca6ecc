namespace Fmod_Bank_Tools.Properties
{
    /// <summary>
    /// A strongly-typed resource class for Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Fmod_Bank_Tools.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap extract_16
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("extract_16"); }
        }

        internal static global::System.Drawing.Bitmap build
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("build"); }
        }
    }
}
