/*
 * STAND-IN for the Flash player control and its ExternalInterface bridge (see README). No player
 * runs and no movie is loaded: the bridge plays the push-FMS authentication movie's part. Asked
 * to StartAuthentication2(pushUrl, user, password, tries), it answers about 100 ms later, on the
 * control's UI thread, by calling back setrtmp(publishUrl): the push URL itself, or "error" when
 * the user name or password is empty.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    /// <summary>The player control. A plain Control: Mono cannot create an ActiveX handle.</summary>
    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        public AxHost.State OcxState { get; set; }

        /// <summary>The movie path last loaded; the file need not exist, nothing plays it.</summary>
        private string _movie;

        public void LoadMovie(int layer, string url)
        {
            _movie = url;
        }

        public void Play()
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace Flash.External
{
    public class ExternalInterfaceCall
    {
        public string FunctionName;
        public object[] Arguments;
    }

    public class ExternalInterfaceCallEventArgs : EventArgs
    {
        public ExternalInterfaceCall FunctionCall { get; set; }
    }

    public delegate object ExternalInterfaceCallEventHandler(object sender, ExternalInterfaceCallEventArgs e);

    public class ExternalInterfaceProxy
    {
        private readonly AxShockwaveFlashObjects.AxShockwaveFlash _flash;

        public ExternalInterfaceProxy(AxShockwaveFlashObjects.AxShockwaveFlash flash)
        {
            _flash = flash;
        }

        /// <summary>A call from the movie into the page.</summary>
        public event ExternalInterfaceCallEventHandler ExternalInterfaceCall;

        /// <summary>Calls a function of the movie; it answers later through ExternalInterfaceCall.</summary>
        public object Call(string functionName, params object[] arguments)
        {
            if (functionName == "StartAuthentication2")
            {
                var url = (string)arguments[0];
                var reply = string.IsNullOrEmpty((string)arguments[1]) || string.IsNullOrEmpty((string)arguments[2]) ? "error" : url;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(100);
                    CallPage("setrtmp", reply);
                });
            }
            return null;
        }

        /// <summary>Raises ExternalInterfaceCall on the control's thread; nothing once the control is gone.</summary>
        private void CallPage(string functionName, params object[] arguments)
        {
            var e = new ExternalInterfaceCallEventArgs { FunctionCall = new ExternalInterfaceCall { FunctionName = functionName, Arguments = arguments } };
            try
            {
                _flash.BeginInvoke(new Action(() =>
                {
                    var handler = ExternalInterfaceCall;
                    if (handler != null)
                        handler(this, e);
                }));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ObjectDisposedException)
            {
            }
        }
    }
}
