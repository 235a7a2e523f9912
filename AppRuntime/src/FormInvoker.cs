using System;
using System.Windows.Forms;
using XSplit.ControlLibrary.Extensions;

namespace App.Runtime
{
    internal static class FormInvoker
    {
        /// <summary>Runs the action on the control's UI thread and waits; a disposed control runs nothing.</summary>
        internal static void Invoke(Control control, Action action)
        {
            frmEx.InvokeIfRequired2(control, action);
        }
    }
}
