/*
 * Gathers small environment checks for the console tab: a WMI query on the computer's
 * manufacturer, a help-language code read through the server control, a UI language code taken
 * from the current culture's region, and an append-only text log. The three query methods write
 * what they catch through logmessage and then return false or "en", so those failures reach
 * callers as a default value instead of an exception.
 */
namespace Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia
{
    using Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.Properties;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Management;

    public class WHSCommon
    {
        /// <summary>
        /// Each WHSCommon owns one control instance, which every getHelpLanguage call reuses.
        /// </summary>
        private pvConnectServer.control myServerControl = new pvConnectServer.control();
        
        /// <summary>
        /// Returns true if any Win32_ComputerSystem instance has a Manufacturer that, upper-cased,
        /// contains the tested substring anywhere; the loop keeps scanning after a match, and an
        /// empty result set leaves false.
        /// </summary>
        public bool legalManufacturer()
        {
            bool flag = false;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                foreach (ManagementObject obj2 in searcher.Get())
                {
                    string str = obj2["Manufacturer"].ToString();
                    str = str.ToUpper();
                    if (str.IndexOf("HP") != -1)
                    {
                        flag = true;
                    }
                }
                return flag;
            }
            catch (ManagementException exception)
            {
                this.logmessage(DateTime.Now.ToString() + exception.ToString());
                return false;
            }
        }

        public string getHelpLanguage()
        {
            string language;
            try
            {
                this.myServerControl.rereadIniFile();
                language = this.myServerControl.getLanguage();
                // The code is returned with its original casing when its lowercase form is one of
                // the five accepted codes; anything else, e.g. "it", gives "en", as does any
                // exception, such as a null code failing at ToLower.
                string lower = language.ToLower();
                if ((lower == "es") || (lower == "fr") || (lower == "de") || (lower == "en") || (lower == "ja"))
                {
                    return language;
                }
                return "en";
            }
            catch (Exception exception)
            {
                this.logmessage(DateTime.Now.ToString() + exception);
            }
            return "en";
        }

        /// <summary>
        /// Maps the current culture's two-letter country code to "de", "es" or "fr"; every other
        /// code, and any exception, gives "en".
        /// </summary>
        public string getLanguage()
        {
            try
            {
                CultureInfo currentCulture = CultureInfo.CurrentCulture;
                // Only the region counts, not the language: "en-CA" maps to "fr" through CA, while
                // "fr-CH" falls to "en". A culture name that RegionInfo rejects throws, is logged,
                // and ends in "en".
                string twoLetterISORegionName = new RegionInfo(currentCulture.Name).TwoLetterISORegionName;
                twoLetterISORegionName = twoLetterISORegionName.ToUpper();
                switch (twoLetterISORegionName)
                {
                    case "AT":
                    case "DE":
                    case "LI":
                        return "de";

                    case "ES":
                    case "MX":
                    case "AR":
                    case "BO":
                    case "CL":
                    case "CO":
                    case "CR":
                    case "DO":
                    case "EC":
                    case "HN":
                    case "GT":
                    case "NI":
                    case "PA":
                    case "PY":
                    case "PE":
                    case "PR":
                    case "UY":
                    case "VE":
                        return "es";

                    case "FR":
                    case "BE":
                    case "CA":
                    case "MC":
                        return "fr";

                    default:
                        return "en";
                }
            }
            catch (Exception exception)
            {
                this.logmessage(DateTime.Now + " language: " + exception);
            }
            return "en";
        }

        public void logmessage(string message)
        {
            try
            {
                // Opens the file in append mode, creating it if absent, once per message; every
                // failure is swallowed so logging never throws back into the callers' catch
                // blocks.
                StreamWriter writer = new StreamWriter(@"c:\whsap-log.txt", true);
                writer.WriteLine(message);
                writer.Close();
            }
            catch
            {
            }
        }
    }
}
