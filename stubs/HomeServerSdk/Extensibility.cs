// Stand-in for the home server console's extensibility contract: the console is not on this
// machine. It holds only what the settings tab implements for the console and what the console
// hands to the tab.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.HomeServer.Extensibility
{
    /// <summary>
    /// A page of the console's settings dialog.
    /// </summary>
    public interface ISettingsTab
    {
        String TabText { get; }
        Bitmap TabImage { get; }
        Control TabControl { get; }
        Guid SettingsGuid { get; }
        bool GetHelp();
        bool Commit();
    }

    /// <summary>
    /// A tab of the console.
    /// </summary>
    public interface IConsoleTab
    {
        String TabText { get; }
        Bitmap TabImage { get; }
        Control TabControl { get; }
        Guid SettingsGuid { get; }
        bool GetHelp();
    }

    /// <summary>
    /// What the console offers to a tab.
    /// </summary>
    public interface IConsoleServices
    {
        void OpenUrl(String url);
        void EnableSettingsApply();
    }
}
