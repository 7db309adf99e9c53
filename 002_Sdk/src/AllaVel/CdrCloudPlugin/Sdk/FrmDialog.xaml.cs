/*
 * Code-behind of the message window that DialogUtil fills, holding a callback, two link addresses
 * and state flags.
 */
using System;
using System.Windows;
using Window = System.Windows.Window;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public partial class FrmDialog : Window
    {
        private string _okHrefUrl;
        private Func<bool> _func;
        private string _cancelHrefUrl;
        private bool _isHandled;
        private bool _isOk;

        public FrmDialog()
        {
            InitializeComponent();
        }
    }
}
