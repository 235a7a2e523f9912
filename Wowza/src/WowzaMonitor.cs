/*
 * Polls the transcoder state for a running broadcast and tells the framework to stop it once the
 * state reads "not-found" or "stopped".
 */
using System.Windows.Forms;
using XSplit.ControlLibrary;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;

namespace Wowza
{
    internal class WowzaMonitor : StreamMonitor
    {
        private WowzaProps _parent;
        private WowzaAuth _auth;
        public WowzaMonitor()
        {

        }

        public WowzaMonitor(WowzaProps parent)
        {
            _parent = parent;
            _auth = parent.auth;
        }

        public override bool SupportViewerCount
        {
            get
            {
                return false;
            }
        }


        public override void CheckStreamStatus(out bool stopStream)
        {
            base.CheckStreamStatus(out stopStream);
            string state = _auth.GetState();
            // Replaces whatever the base check set, so any other state, including null, keeps the
            // stream running.
            stopStream = state == "not-found" || state == "stopped";
        }
    }
}
