// Stand-in for MetroFramework's MetroForm, which no package registry here serves: a plain Windows
// Forms Form with the one member the client's forms set, Resizable.
using System.Windows.Forms;

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
        /// <summary>
        /// false gives the form a fixed border, so it cannot be resized.
        /// </summary>
        public bool Resizable
        {
            get { return FormBorderStyle == FormBorderStyle.Sizable; }
            set { FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }
    }
}
