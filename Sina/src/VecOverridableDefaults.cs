/*
 * The host's video encoding dialog, with Reset going back to the defaults the properties form
 * hands it (taken from the form's controls) rather than to the host's.
 */
using System;
using BriviRa.Quamelix.AddinFramework;

namespace Sina
{
    public class VecOverridableDefaults : XSplit.ControlLibrary.VideoEncodingConfig
    {
        private readonly Channel defaults;

        public VecOverridableDefaults(Channel defaults)
        {
            this.defaults = defaults;
        }

        /// <summary>
        /// The form fills in the host's defaults after the constructor; these replace them before
        /// the dialog shows.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            d_buffer = defaults.BufferSize;
            d_cbr = defaults.CBR == "2";
            base.OnLoad(e);
        }
    }
}
