// Stand-in for the DevExpress WPF editors (DevExpress.Xpf.Editors), which no registry here
// serves: only the members that src/ uses, each built on the matching WPF control.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextBox
    {
        public event EventHandler EditValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A masked editor; PasswordBox is sealed, so it is held inside.</summary>
    public class PasswordBoxEdit : ContentControl
    {
        readonly PasswordBox _box = new PasswordBox();

        public event EventHandler EditValueChanged;

        public PasswordBoxEdit()
        {
            Content = _box;
            _box.PasswordChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Password
        {
            get { return _box.Password; }
            // Setting the same text again would move the caret while the user types.
            set { if (_box.Password != value) _box.Password = value; }
        }
    }

    public class CheckEdit : CheckBox
    {
        public event EventHandler EditValueChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
