/*
 * The announce panel of the Livestream properties form. It opens on an intro with a "Remember me"
 * box and Continue; Continue stores the account's profile through the form's SaveHostDataStore
 * when the box is checked, and brings up the form with the channel's name and the status text. The
 * properties form skips the intro for a remembered account and brings the status view up after a
 * post.
 */
using System;
using System.Windows.Forms;

namespace BriviRa.Quamelix.AddIn
{
    public partial class AnnounceConfigUI : UserControl
    {
        private readonly frmLivestreamProps _parent;

        public AnnounceConfigUI(frmLivestreamProps parent)
        {
            _parent = parent;
            InitializeComponent();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            if (chkRememberMe.Checked)
                _parent.SaveHostDataStore();
            pnlForm.BringToFront();
        }
    }
}
