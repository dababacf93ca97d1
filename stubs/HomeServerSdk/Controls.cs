// Stand-in for the home server console's control library: the console is not on this machine.
// Each control is its WinForms counterpart, with only what the settings tab uses beyond it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.HomeServer.Controls
{
    public class QPanel : Panel { }

    public class LineBox : Panel { }

    public class PropertyPageSectionLabel : Label { }

    public class TextImageLabel : Label { }

    public class Line : Label
    {
        public Color Color { get; set; }
    }

    public class PropertyPageCheckBox : CheckBox { }

    public class QButton : Button
    {
        public QButton(String text)
        {
            this.Text = text;
        }
    }

    public class ConsoleSubForm : Form { }

    public class PropertyPageGroupBox : GroupBox { }

    public class QRadioButton : RadioButton { }

    public class PropertyPageEditableTextBoxField : TextBox { }

    public class WizardPageListBox : ListBox { }

    public class WizardPageComboBox : ComboBox { }

    public class WizardPageStatePictureBox : PictureBox { }
}

namespace HomeServerExt
{
    public class CustomTabControl : TabControl
    {
        public Color TabHeaderColor { get; set; }
    }

    public class CustomTabPage : TabPage { }

    public class FancyListView : ListView { }
}
