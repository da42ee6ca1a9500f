using AdDataDrivenMessaging;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.ComponentModel;
using System.Diagnostics;


namespace AdDataDrivenMessaging.My
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase
{
        [System.Diagnostics.DebuggerNonUserCode()]
        public MyApplication()
        {
        }
}
}
