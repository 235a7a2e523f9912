/*
 * What OAuthTwitch needs of the form that owns it to show the site's messages.
 */
using System.Windows.Forms;

namespace BriviRa.Quamelix.AddIn
{
	public interface ITwitchChannelProps
	{
		DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb);

		string Caption { get; }
	}
}
