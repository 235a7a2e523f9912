/*
 * STAND-IN: the example host program's entry point (see README).
 */
using System;
using System.Windows.Forms;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var host = new AddinHost(AddinHost.DefaultDataPath);
            Application.Run(new MainForm(host, AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory)));
        }
    }
}
