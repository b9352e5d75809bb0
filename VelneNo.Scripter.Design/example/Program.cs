using System;
using System.Windows.Forms;

namespace VelneNo.Scripter.Design.Example
{
    /// <summary>
    /// Plays the designer's part: a property grid on a ScriptRun, whose "..." buttons open the
    /// editors named by its [Editor] attributes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "ScriptRun properties", Width = 420, Height = 560 };
            form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new ScriptRun() });
            Application.Run(form);
        }
    }
}
