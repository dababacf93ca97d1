/*
 * Holds fixed display settings for the console tab: tab captions, feature switches and the
 * placeholder image for unselected items, each read through a parameterless getter whose name ends
 * in C. No member changes them after construction, so every instance reports the same values.
 */
namespace Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia
{
    using Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.Properties;
    using System.Drawing;

    public class WHSCustom
    {
        private bool allContentTypePhoto = true;
        private bool checkForLegalVersion = false;
        private string clientTabName = "Media Receivers";
        private string folderTabName = "Media Sharing Folders";
        /// <summary>
        /// The image is fetched from the resource manager once, when the instance is built, and
        /// notSelectedC returns that same object on each call.
        /// </summary>
        private Image notSelectedEmpty = Resources.reallyEmpty;
        private string radioTabName = "Internet Radio";
        /// <summary>
        /// showInternetRadio and showUpload have no initializer, so internetRadioC and uploadC
        /// return false, as do navigationTreeC and legalVersionC.
        /// </summary>
        private bool showInternetRadio;
        private bool showNavigationTree = false;
        private bool showUpload;
        private string troubleTabName = "Maintenance";
        private string uploadTabName = "Upload";

        public bool contentDirPhotoC()
        {
            return this.allContentTypePhoto;
        }

        public string folderTabNameC()
        {
            return this.folderTabName;
        }

        public bool internetRadioC()
        {
            return this.showInternetRadio;
        }

        public bool legalVersionC()
        {
            return this.checkForLegalVersion;
        }

        public Image notSelectedC()
        {
            return this.notSelectedEmpty;
        }

        public string radioTabNameC()
        {
            return this.radioTabName;
        }

        public bool navigationTreeC()
        {
            return this.showNavigationTree;
        }

        public bool uploadC()
        {
            return this.showUpload;
        }

        public string clientTabNameC()
        {
            return this.clientTabName;
        }

        public string troubleTabNameC()
        {
            return this.troubleTabName;
        }

        public string uploadTabNameC()
        {
            return this.uploadTabName;
        }
    }
}
