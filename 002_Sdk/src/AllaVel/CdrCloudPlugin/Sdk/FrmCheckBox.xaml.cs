/*
 * Code-behind of a check-box choice window that holds a callback, the chosen keys and items, and a
 * confirm flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Window = System.Windows.Window;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public partial class FrmCheckBox : Window
    {
        private Func<List<string>, bool> _func;
        private List<string> _choiceItemKeyList;
        private List<string> _choiceItemList;
        private bool _isOk;

        public FrmCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the field's list reference rather than a copy, and null until something assigns
        /// it.
        /// </summary>
        public List<string> GetChoiceItemKeyList()
        {
            return _choiceItemKeyList;
        }
    }
}
