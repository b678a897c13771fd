namespace BmsApplication.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("BmsApplication.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string DEBUG__this_is_the_website_path__ => ResourceManager.GetString("DEBUG__this_is_the_website_path__", Culture);

        internal static string DEBUG__Update_protocol_received => ResourceManager.GetString("DEBUG__Update_protocol_received", Culture);

        internal static string DEBUG__1363_protocol_received => ResourceManager.GetString("DEBUG__1363_protocol_received", Culture);
    }
}
