namespace SLC_Client.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, images, etc.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("SLC_Client.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Background
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Background"))); }
        }
    }
}
