/*
 * Base form that adds three public string fields, CommSettings, BasePath and HelpFile, for derived
 * forms.
 */
using System.Windows.Forms;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop.CustomForms
{  
    public class TTCustomForm: Form
    {
        public string CommSettings;
        public string BasePath;
        public string HelpFile;
    }
}
