/*
 * The "Edit key" dialog that the context menu opens for a key the user may edit: it edits the key
 * under the pointer (MainForm.HoverMouse), its caption, text to insert, actions and hover speech, and
 * OK saves the keyboard with MainForm.SaveGrid. The caption and text are also the ones the Shift latch
 * puts back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Glass
{
    public class frmEdit : Form
    {
        private readonly GlassButton key;
        private readonly TextBox txtCaption = new TextBox();
        private readonly TextBox txtInsert = new TextBox();
        private readonly TextBox txtActions = new TextBox();
        private readonly TextBox txtHoverSpeech = new TextBox();

        public frmEdit()
        {
            Text = "Edit key";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 170);
            TopMost = true;
            if (MainForm.HoverMouse < 0)
            {
                // No key has been under the pointer yet, so there is nothing to edit.
                Shown += (s, e) => Close();
                return;
            }
            key = MainForm.btn[MainForm.HoverMouse];
            AddField("Caption", txtCaption, key.Text, 10);
            AddField("Text to insert", txtInsert, key.TextToInsert, 40);
            AddField("Actions", txtActions, key.Actions, 70);
            AddField("Hover speech", txtHoverSpeech, key.HoverSpeech, 100);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(190, 135) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 135) };
            ok.Click += new EventHandler(ok_Click);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddField(string caption, TextBox box, string value, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(10, top + 3), AutoSize = true });
            box.Location = new Point(110, top);
            box.Width = 240;
            box.Text = value;
            Controls.Add(box);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            MainForm.OriginalText[key.Index] = key.Text = txtCaption.Text;
            MainForm.OriginalInsert[key.Index] = key.TextToInsert = txtInsert.Text;
            key.Actions = txtActions.Text;
            key.HoverSpeech = txtHoverSpeech.Text;
            MainForm.SaveGrid();
        }
    }
}
