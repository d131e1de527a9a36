using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Instrument.Shared.Utils
{
    public partial class AmpcorGroupBreakForm : Form
    {
        /// <summary>
        /// These are static, so only one dialog is tracked at a time. The event handlers act on
        /// _msgBox rather than on this.
        /// </summary>
        private static AmpcorGroupBreakForm _msgBox;
        private static DialogResult _buttonResult;

        public AmpcorGroupBreakForm()
        {
            InitializeComponent();
            KeyDown += AmpcorGroupBreakForm_KeyDown;
            FormClosing += AmpcorGroupBreakForm_FormClosing;
        }

        /// <summary>
        /// Shows the dialog modally. It returns OK for resume, and Cancel for stop or a user close.
        /// </summary>
        public static DialogResult Show(string windowCaption, string title, string resumeKeyName, string stopKeyName, string details)
        {
            // create new instance of message box.
            _msgBox = new AmpcorGroupBreakForm();

            // position off to the right of the container view
            var parent = InstrumentServiceProvider.GetService<IContainerForm>() as Form;
            int left = 750, top = 150;
            if (parent != null)
            {
                var view = parent.DesktopLocation;
                // if no views then parent.Left and parent.Top = 0
                left = view.X + parent.Width - 390;
                top = view.Y + 100;						// put it 100 off of the top of the container view to prevent entries from being partly covered by the message dialog box
            }

            _msgBox.StartPosition = FormStartPosition.Manual;
            _msgBox.Location = new System.Drawing.Point(left, top);
            _msgBox.Text = windowCaption;

            // set title of the message box
            _msgBox._lblTitle.Text = title;

            // set description
            _msgBox._txtBoxDetails.Text = details;

            // set resume button and key names
            _msgBox._btnResume.Text = resumeKeyName;
            _msgBox._btnStop.Text = stopKeyName;

            _msgBox.ShowDialog();

            return _buttonResult;
        }

        /// <summary>
        /// The toggle state is read from the button text, so these literals must match the
        /// designer's initial text. Showing moves the form 120 left and hiding moves it 120 back,
        /// so repeated toggles end where they started.
        /// </summary>
        private void DoShowDetails()
        {
            // Maintain change in text on a toggled button.
            if (_btnDetails.Text == "Show Details >>")
            {
                _btnDetails.Text = "Hide Details <<";
                _msgBox._lblLine.Visible = true;
                _msgBox._pnlDetails.Visible = true;
                _msgBox._txtBoxDetails.Visible = true;
                // shift the form towards the left
                _msgBox.Location = new Point(_msgBox.Location.X - 120, _msgBox.Location.Y);
            }
            else
            {
                _btnDetails.Text = "Show Details >>";
                _msgBox._lblLine.Visible = false;
                _msgBox._pnlDetails.Visible = false;
                _msgBox._txtBoxDetails.Visible = false;
                // return back the form to the original location
                _msgBox.Location = new Point(_msgBox.Location.X + 120, _msgBox.Location.Y);
            }
        }

        /// <summary>
        /// With a container form present, the click is sent as the same Ctrl+Shift+F1 chord that
        /// AmpcorGroupBreakForm_KeyDown handles. Without one, the details toggle directly.
        /// </summary>
        private void Details_Click(object sender, EventArgs e)
        {
            var ifp = InstrumentServiceProvider.GetService<IContainerForm>() as Form;

            if (ifp != null)
            {
                // For native SA architecture use user's key input to show details
                // This will allow us to show dialog and do correct MessageChannel publish methods
                // This ensures proper menu bar updating etc.
                var id = ifp as IFrontPanelInputXA;
                id.KeyInput((int)(Keys.Control | Keys.Shift | Keys.F1));
            }
            else
            {
                // For non-native SA architecture show details with click only.
                DoShowDetails();
            }
        }

        /// <summary>
        /// Matches on designer control names, so renaming the buttons breaks the result. Disposing
        /// the form ends the modal ShowDialog in Show, which then returns _buttonResult.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            var b = (Button)sender;
            switch (b.Name)
            {
                case "_btnResume":
                    _buttonResult = DialogResult.OK;
                    break;

                case "_btnStop":
                    _buttonResult = DialogResult.Cancel;
                    break;
            }

            _msgBox.Dispose();	// clean up
        }

        /// <summary>
        /// Ctrl+Shift+F1 toggles details, Ctrl+Shift+F3 resumes, and Ctrl+Shift+F4 stops.
        /// </summary>
        private void AmpcorGroupBreakForm_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.F1) && (e.Shift) && (e.Control))
            {
                DoShowDetails();
            }

            if ((e.KeyCode == Keys.F3) && (e.Shift) && (e.Control))
            {
                _btnResume.PerformClick();
            }
            if ((e.KeyCode == Keys.F4) && (e.Shift) && (e.Control))
            {
                _btnStop.PerformClick();
            }
        }

        /// <summary>
        /// Closing by the title bar or Alt+F4 counts as stop.
        /// </summary>
        private void AmpcorGroupBreakForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _buttonResult = DialogResult.Cancel;
            }
        }
    }
}
