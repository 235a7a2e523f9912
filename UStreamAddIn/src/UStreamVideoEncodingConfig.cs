/*
 * The video encoding dialog whose Reset goes back to defaults the form hands it (its buffer and
 * strict-CBR setting) rather than to the service's.
 */
using BriviRa.Quamelix.AddinFramework;
using XSplit.ControlLibrary;

namespace UStreamAddIn
{
    internal class UStreamVideoEncodingConfig : VideoEncodingConfig
    {
        public UStreamVideoEncodingConfig(Channel defaults)
        {
            AfterInitFields = reset =>
            {
                if (!reset)
                    return;
                numBuffer.Value = numBuffer2.Value = ParseKbit(defaults.BufferSize);
                chkCBR.Checked = defaults.CBR == "2";
            };
        }
    }
}
