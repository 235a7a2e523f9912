/*
 * A small dialog that asks for a few lines of text: the game and description before a broadcast,
 * or the code of the authorize page when it cannot be read.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sina
{
    public class PromptDialog : Form
    {
        private readonly TextBox[] fields;

        /// <summary>One labelled box per label, filled with the value of the same index.</summary>
        public PromptDialog(string caption, string[] labels, string[] values)
        {
            fields = new TextBox[labels.Length];
            InitializeComponent(caption, labels, values);
        }

        /// <summary>The boxes' trimmed texts, in the order of the labels.</summary>
        public string[] Values
        {
            get { return fields.Select(f => f.Text.Trim()).ToArray(); }
        }

        #region Designer

        private void InitializeComponent(string caption, string[] labels, string[] values)
        {
            var bottom = 20 + 30 * labels.Length;
            var btnOK = new Button { Location = new Point(309, bottom), Size = new Size(75, 26), Text = "OK", DialogResult = DialogResult.OK };
            var btnCancel = new Button { Location = new Point(390, bottom), Size = new Size(75, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            SuspendLayout();
            for (var i = 0; i < labels.Length; i++)
            {
                Controls.Add(new Label { Location = new Point(12, 15 + 30 * i), Size = new Size(110, 22), Text = labels[i], TextAlign = ContentAlignment.MiddleLeft });
                Controls.Add(fields[i] = new TextBox { Location = new Point(125, 15 + 30 * i), Size = new Size(340, 22), Text = values[i] });
            }
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(477, bottom + 38);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = caption;
            ResumeLayout(false);
        }

        #endregion
    }
}
