/*
 * Routes characters written through a TextWriter into a Windows Forms control: a ListBox gets one
 * item per completed line, while a TextBox receives each character immediately. WatchInfo groups a
 * watch expression's name, evaluation result, error text and child results.
 */
namespace DebugDemo
{
    using VelneNo.Scripter.Debugger;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public class WatchInfo
    {
        public string Name;

        public ExpressionEvaluationResult Value;

        public string ErrorMessage;

        public ExpressionEvaluationResult[] Children;
    }

    /// <summary>
    /// 控制台输出的类型
    /// </summary>
    public class ControlStreamWriter : TextWriter
    {
        private Control _output;

        public ControlStreamWriter(Control output)
        {
            _output = output;
        }

        /// <summary>
        /// Holds ListBox characters until a newline arrives, so an unfinished line stays invisible.
        /// </summary>
        StringBuilder content = new StringBuilder();

        public override void Write(char value)
        {
            base.Write(value);
            // Controls that are neither ListBox nor TextBox receive nothing.
            if (_output is ListBox)
            {
                var myoutput = (ListBox)_output;

                content.Append(value);
                // The added item keeps its line ending, so writing "ok\r\n" adds "ok\r\n" as one
                // item.
                if (value == '\n')
                {
                    myoutput.Items.Add(content.ToString());
                    content = new StringBuilder();
                }
            }
            else if (_output is TextBox)
            {
                var myoutput = (TextBox)_output;

                myoutput.AppendText(value.ToString());
            }
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }
}
