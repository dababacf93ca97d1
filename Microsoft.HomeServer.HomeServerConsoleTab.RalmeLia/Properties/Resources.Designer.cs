namespace Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources
    {
        private static CultureInfo resourceCulture;
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap colorspin
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("colorspin", resourceCulture);
            }
        }

        internal static Bitmap green_all
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("green_all", resourceCulture);
            }
        }

        internal static Bitmap green_movie
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("green_movie", resourceCulture);
            }
        }

        internal static Bitmap green_music
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("green_music", resourceCulture);
            }
        }

        internal static Bitmap green_photo
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("green_photo", resourceCulture);
            }
        }

        internal static Bitmap movie16x16
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("movie16x16", resourceCulture);
            }
        }

        internal static Bitmap movies
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("movies", resourceCulture);
            }
        }

        internal static Bitmap music
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("music", resourceCulture);
            }
        }

        internal static Bitmap music16x16
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("music16x16", resourceCulture);
            }
        }

        internal static Bitmap NotSelected
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("NotSelected", resourceCulture);
            }
        }

        internal static Bitmap p_m_v
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("p_m_v", resourceCulture);
            }
        }

        internal static Bitmap p_m_v16x16
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("p_m_v16x16", resourceCulture);
            }
        }

        internal static Bitmap picture16x16
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("picture16x16", resourceCulture);
            }
        }

        internal static Bitmap pictures
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("pictures", resourceCulture);
            }
        }

        internal static Bitmap reallyEmpty
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("reallyEmpty", resourceCulture);
            }
        }

        internal static Bitmap red_all
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("red_all", resourceCulture);
            }
        }

        internal static Bitmap red_movie
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("red_movie", resourceCulture);
            }
        }

        internal static Bitmap red_music
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("red_music", resourceCulture);
            }
        }

        internal static Bitmap red_photo
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("red_photo", resourceCulture);
            }
        }

        internal static Bitmap Selected
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("Selected", resourceCulture);
            }
        }

        internal static Bitmap start_server02
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("start_server02", resourceCulture);
            }
        }

        internal static Bitmap StatusNotOK
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("StatusNotOK", resourceCulture);
            }
        }

        internal static Bitmap StatusOK
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("StatusOK", resourceCulture);
            }
        }

        internal static Bitmap stop_server02
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("stop_server02", resourceCulture);
            }
        }

        internal static Bitmap TMLogo
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("TMLogo", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Microsoft.HomeServer.HomeServerConsoleTab.TwonkyMediaServer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
    }
}
