/*
 * Finds a ZENRATEC DJ2 on the network. It asks each host and port of the setting ZENRATECDISCOVERY
 * what it is: entries "host:port", separated by commas; a host ending in ".*" stands for hosts 1-254
 * of that subnet. The default is this machine's subnet on port 8080. All are asked at once; the
 * first DJ2 in that order fills the form's address and port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace ZENRATEC
{
    public class ZENRATECDetect
    {
        private const int Timeout = 1000;

        public void Run(ZENRATECProps parent)
        {
            string[] device;
            using (new WaitCursor())
            {
                var candidates = Candidates().ToList();
                var checks = candidates.Select(c => Task.Factory.StartNew(() => IsDevice(c), TaskCreationOptions.LongRunning)).ToArray();
                Task.WaitAll(checks);
                device = candidates.Where((c, i) => checks[i].Result).FirstOrDefault();
            }

            if (device == null)
            {
                frmMessageBox.Show(parent.GetLocalizedText("msgNoDeviceFound"), parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            parent.txtName.Text = device[0];
            parent.txtPort.Text = device[1];
        }

        /// <summary>The hosts and ports to ask, as { host, port }.</summary>
        private static IEnumerable<string[]> Candidates()
        {
            var ip = Utils.CurrentIP;
            var setting = StaticClass.CheckConfig("ZENRATECDISCOVERY", "zenratecdiscovery", ip.Substring(0, ip.LastIndexOf('.')) + ".*:8080");
            foreach (var entry in setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var hostPort = entry.Trim().Split(':');
                if (hostPort.Length != 2)
                {
                    continue;
                }

                if (!hostPort[0].EndsWith(".*"))
                {
                    yield return hostPort;
                    continue;
                }

                var subnet = hostPort[0].TrimEnd('*');
                for (int i = 1; i < 255; i++)
                {
                    yield return new[] { subnet + i, hostPort[1] };
                }
            }
        }

        private static bool IsDevice(string[] hostPort)
        {
            try
            {
                var info = Api.GetDevice(string.Format("http://{0}:{1}", hostPort[0], hostPort[1]), Timeout);
                return info != null && info.data != null && info.data.model == "DJ2";
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException || ex is ArgumentException || ex is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
