/*
 * Fills the COM port list and registers the form in Program.mainForm so that the static
 * ChangeStatus can reach it. Each control event copies the user's choice into PGWUtil's static
 * fields: the connection type and matching terminal, the COM port, and the IP address. The status
 * button then asks the chosen terminal to check itself and shows its answer in a message box.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace Solvavex.PGW
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            comPortCombo.Items.AddRange(SerialPort.GetPortNames());
            Program.mainForm = this;
        }

        /// <summary>
        /// Maps a connection-type name to a new terminal. Any other name, including null, matches
        /// no case and gives null. The selection handler passes the ToString of the ConnectionTypes
        /// item chosen in the combo.
        /// </summary>
        public static PgwTerminal pgwTerminalByType(string type)
        {
            switch (type)
            {
                case "Interpay":
                    return new Interpay();
                case "Neoleap":
                    return new Neoleap();
            }
            return null;
        }

        /// <summary>
        /// Shows the text in the status line; callable from any thread.
        /// </summary>
        public static void ChangeStatus(string status)
        {
            MainForm form = Program.mainForm;
            // BeginInvoke needs a window handle and runs the label change on the UI thread. The
            // check means a status sent before the window exists is dropped instead of being
            // posted.
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke((Action)(() => form.statusLabel.Text = status));
        }

        private void connectionTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            PGWUtil.connectionType = (ConnectionTypes)connectionTypeCombo.SelectedItem;
            PGWUtil.pgwTerminal = pgwTerminalByType(PGWUtil.connectionType.ToString());
            // The designer creates this button disabled and only this handler enables it, so its
            // click handler runs only after pgwTerminal has been set here.
            checkStatusButton.Enabled = true;
        }

        private void comPortCombo_TextChanged(object sender, EventArgs e)
        {
            PGWUtil.comPort = comPortCombo.Text;
        }

        private void ipPartField_TextChanged(object sender, EventArgs e)
        {
            // This is rebuilt from all four fields on every keystroke, so partial input is stored
            // as it stands. For example, "10", "0", "" and "" give "10.0..".
            PGWUtil.ipAddress = string.Join(".", ipPart1Field.Text, ipPart2Field.Text, ipPart3Field.Text, ipPart4Field.Text);
        }

        private async void checkStatusButton_Click(object sender, EventArgs e)
        {
            string status = await PGWUtil.pgwTerminal.checkStatus(comPortCombo, ipPart1Field, ipPart2Field, ipPart3Field, ipPart4Field);
            MessageBox.Show(status, "Status");
        }

        private void upgradeButton_Click(object sender, EventArgs e)
        {
            PGWUpgrader.upgradeVersionIfNeeded();
        }
    }
}
