namespace App.Runtime
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal sealed class Resources2
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources2() { }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((Resources2.resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.GetString(2069), typeof(Resources2).Assembly);
                    Resources2.resourceMan = temp;
                }
                return Resources2.resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return Resources2.resourceCulture;
            }
            set
            {
                Resources2.resourceCulture = value;
            }
        }

        internal static System.Drawing.Icon AppIcon
        {
            get
            {
                return ((System.Drawing.Icon)(ResourceManager.GetObject(StringTable.GetString(2076), resourceCulture)));
            }
        }
    }
}
