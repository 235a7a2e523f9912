/*
 * Shows a loading image over the whole form while the channel list is fetched.
 */
using System;
using System.Windows.Forms;

namespace Sina
{
    /// <summary>
    /// Shows a loading image over the whole parent form for the lifetime of a using block. The
    /// PictureBox is created on first access with the parent's back color and fills the form.
    /// </summary>
    internal class LoadingPanel : IDisposable
    {
        Form Parent;
        System.Windows.Forms.PictureBox _loadingIndicator;
        System.Windows.Forms.PictureBox LoadingIndicator
        {
            get
            {
                if (_loadingIndicator == null)
                {
                    _loadingIndicator = new PictureBox
                    {
                        BackColor = Parent.BackColor,
                        Image = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.download,
                        SizeMode = PictureBoxSizeMode.CenterImage,
                        Dock = DockStyle.Fill
                    };
                }
                return _loadingIndicator;
            }
        }

        public LoadingPanel(Form parent)
        {
            Parent = parent;
            Parent.SuspendLayout();
            Parent.Controls.Add(LoadingIndicator);
            Parent.ResumeLayout();
            // The indicator is brought to the front so it covers the controls that were added
            // earlier.
            ShowLoadingIndicator();
        }
        protected virtual void ShowLoadingIndicator()
        {
            LoadingIndicator.BringToFront();
            LoadingIndicator.Show();
        }

        protected virtual void HideLoadingIndicator()
        {
            LoadingIndicator.Hide();
        }

        public void Dispose()
        {
            HideLoadingIndicator();
            Parent.SuspendLayout();
            // The image is detached and the PictureBox is removed from the parent before it is
            // disposed, so the form no longer holds a disposed control.
            LoadingIndicator.Image = null;
            Parent.Controls.Remove(LoadingIndicator);
            Parent.ResumeLayout();
            LoadingIndicator.Dispose();
        }
    }
}
