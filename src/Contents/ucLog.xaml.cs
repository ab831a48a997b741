using System;
using System.Windows.Controls;
using System.Windows.Media;
using NorneRix.LIB;

namespace NorneRix.Contents
{
    /// <summary>
    /// ucLog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucLog : UserControl
    {
        public ucLog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 로그 작성: callable from any thread; the entry is added on the panel's own thread.
        /// </summary>
        public void Write(LogType type, string log)
        {
            string time = DateTime.Now.ToString("HH:mm:ss");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ListBoxItem item = new ListBoxItem() { Content = $"[{time}][{type}] {log}" };
                if (type == LogType.Error)
                    item.Foreground = Brushes.Red;
                _lbLog.Items.Add(item);
                if (_lbLog.Items.Count > 100)
                    _lbLog.Items.RemoveAt(0);
                _lbLog.ScrollIntoView(item);
            }));
        }
    }
}
