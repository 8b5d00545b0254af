using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster
{
    /// <summary>
    /// Shows one member's form on screen, like a print preview dialog with a Next button. Next
    /// ends the dialog with OK and the run goes on to the next member; Cancel, closing the window
    /// or Close() ends it with Cancel, which stops the run.
    /// </summary>
    public class Frm834PrintPreview : Form
    {
        private readonly PrintPreviewControl _preview;
        private readonly Button _btnPrint;
        private readonly Button _btnPreviousPage;
        private readonly Button _btnNextPage;
        private readonly Label _lblPage;
        private readonly Button _btnNext;
        private readonly Button _btnCancel;
        private bool _nextClicked;

        public Frm834PrintPreview()
        {
            Text = "Enrollment Record";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(820, 1000);
            MinimizeBox = false;
            ShowInTaskbar = false;

            _preview = new PrintPreviewControl
            {
                Dock = DockStyle.Fill,
                AutoZoom = true,
                Columns = 1,
                Rows = 1,
                UseAntiAlias = true
            };

            _btnPrint = new Button { Text = "&Print", AutoSize = true };
            _btnPrint.Click += BtnPrint_Click;
            _btnPreviousPage = new Button { Text = "<", Width = 30 };
            _btnPreviousPage.Click += (s, e) => ShowPage(_preview.StartPage - 1);
            _lblPage = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            _btnNextPage = new Button { Text = ">", Width = 30 };
            _btnNextPage.Click += (s, e) => ShowPage(_preview.StartPage + 1);
            _btnNext = new Button { Text = "&Next", AutoSize = true };
            _btnNext.Click += BtnNext_Click;
            _btnCancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };

            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(4),
                WrapContents = false
            };
            buttons.Controls.AddRange(new Control[] { _btnPrint, _btnPreviousPage, _lblPage, _btnNextPage, _btnNext, _btnCancel });

            Controls.Add(_preview);
            Controls.Add(buttons);
            AcceptButton = _btnNext;
            CancelButton = _btnCancel;
            ShowPage(0);
        }

        /// <summary>
        /// Whether the Next button is offered.
        /// </summary>
        public bool ShowNextButton
        {
            set => _btnNext.Visible = value;
        }

        /// <summary>
        /// The document shown; a new one is shown from its first page.
        /// </summary>
        public PrintDocument Document
        {
            get => _preview.Document;
            set
            {
                _preview.Document = value;
                ShowPage(0);
                _preview.InvalidatePreview();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only Next goes on; any other way of closing stops the run. The result of an earlier
            // showing does not count.
            DialogResult = _nextClicked ? DialogResult.OK : DialogResult.Cancel;
            _nextClicked = false;
            base.OnFormClosing(e);
        }

        private void ShowPage(int page)
        {
            if (page < 0)
            {
                return;
            }
            _preview.StartPage = page;
            _lblPage.Text = "Page " + (_preview.StartPage + 1);
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            _nextClicked = true;
            DialogResult = DialogResult.OK;
        }

        private void BtnPrint_Click(object sender, EventArgs e)
        {
            if (_preview.Document == null)
            {
                return;
            }
            try
            {
                _preview.Document.Print();
            }
            catch (Exception ex)
            {
                Classes.Log834.GetLog().ErrorMessage(ex);
            }
        }
    }
}
