// Stand-in for the outside HIPAABase message boxes. While no window is visible (a command-line
// run) nothing blocks: the text goes to the error output and the default answer is returned.
using System;
using System.Windows.Forms;
using HIPAAUtilities;

namespace HIPAABase.Messages
{
    public static class HIPAAMessageBox
    {
        public static DialogResult ShowError(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowWarning(string text, string caption = "")
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowInformation(string text, string caption = "")
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowSuccess(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks the user; without a visible window the answer is No.
        /// </summary>
        public static DialogResult ShowConfirmation(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.YesNo)
        {
            if (!LogUtil.FormIsVisible)
            {
                Console.Error.WriteLine(text);
                return buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.OKCancel ? DialogResult.Cancel : DialogResult.No;
            }
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Question);
        }

        private static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (!LogUtil.FormIsVisible)
            {
                Console.Error.WriteLine(string.IsNullOrEmpty(caption) ? text : caption + ": " + text);
                return DialogResult.OK;
            }
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
