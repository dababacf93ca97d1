/*
 * Provides a Home Server console settings tab that wraps one MyControl instance, which the
 * constructor builds with a WhiteSmoke header and copied help files. On the first request for
 * TabControl, the initial settings are placed, and a stopped server is flagged first. Later
 * requests re-read the settings and start a 3000 ms tree timer if it is not active. Regaining
 * focus restarts the client refresh timer, Help opens a URL built from the server name and
 * installed language, and Commit saves the server settings.
 */
using System;
using Microsoft.HomeServer.Extensibility;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.Properties;

namespace Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia
{
    public class HomeServerSettingsExtender : ISettingsTab, IConsoleTab
    {
        private MyControl tabControl;
        private IConsoleServices services;

        public HomeServerSettingsExtender(int width, int height,
           IConsoleServices consoleServices)
        {               
            //erzeugt das Tab
            tabControl = new MyControl(width, height, consoleServices);

            this.tabControl.GotFocus += new EventHandler(control_GotFocus);

            services = consoleServices;
            tabControl.TabHeaderColor = Color.WhiteSmoke;
            tabControl.copyHelpFiles();

        } // constructor


        public void control_GotFocus(Object sender, EventArgs e){
            // Aktualisiert Angaben beim erneuten laden des Tabs

            
            tabControl.stopRefreshClientTimer();
            // Stopping before starting restarts the client refresh timer on every focus event.
            tabControl.startRefreshClientTimer();
            
        }
      
        #region ISettings Members

        public string TabText 
        {
            //Überschrift des Tabs
            get { return "TwonkyMedia"; }
        } // TabText


        public Bitmap TabImage
        {   
            //Icon des Tabs
            get { return Resources.TMLogo; }
        } // TabImage

        public System.Windows.Forms.Control TabControl
        {   
            //macht das MyControl zum Tab

            get 
            {
                
                    // This compares exact DateTime ticks, so the body is skipped only when the
                    // last call recorded exactly the same instant as now; in practice almost every
                    // access runs it.
                    if (!tabControl.getLastCall().Equals(DateTime.Now))
                    {
                        
                        //Beim erstenmal
                        if (tabControl.firstCall())
                        {
                            if (!tabControl.myServerControl.getServerRunning())                       
                                tabControl.serverIsNotRunning();
                             
                            //ausgewählte Settings werden je nach Type plaziert (TabText, Combobox-values etc.)
                             tabControl.set_initialSettings();

                            
                   
                         }

                        else  //beim 2ten mal
                        {
                            //Aktualisiert Angaben beim erneuten öffnen des Tabs

                          tabControl.reReadSettings();
                            

                            if (!tabControl.getTreeTimerActive())
                                tabControl.startTreeTimer(3000);

                        }
                        //lastCall überschreiben
                        tabControl.setLastCall();
                    }
                
                    // The same MyControl instance is returned on every access.
                    return tabControl; 
            } // get
        } // TabControl


        public bool GetHelp()
        {
            try
            {
                //Wird der Help Button aufgerufen.
                String visit = "http://" + this.tabControl.getServerName() + "/twonkymedia/" + tabControl.getInstalledLanguage() + "/help/help01.html";
                services.OpenUrl(visit);
                return true;

            } // try
            catch (Exception e)
            {tabControl.logmessage(DateTime.Now + " Settings - help: " + e);

                // The exception is logged with a timestamp, and the method still returns true, so
                // the caller gets true whether or not the URL opened.
                return true;
            }
        }


        public Guid SettingsGuid
        {
            // A new Guid is built on each get, but it always has the same value.
            get { return new Guid("{ed5f69c5-2331-4d91-97c9-97c782cb1dde}"); }
        }

        public bool Commit()
        {
            //Save
            this.tabControl.save_ServerSettings();
            // There is no catch here, so an exception from save_ServerSettings reaches the caller
            // instead of returning true.
            return true;
        }
        #endregion

    }


}
