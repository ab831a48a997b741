using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorneRix.Device
{
    /// <summary>
    /// ucDevice_Items.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucDevice_Items : UserControl
    {
        public ucDevice_Items()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 작업 수량 1 증가
        /// </summary>
        public void AddCount()
        {
            lbCount.Content = (Convert.ToInt32(lbCount.Content) + 1).ToString();
        }

        /// <summary>
        /// 작업 모드 표시
        /// </summary>
        public void SetModeWork()
        {
            lbMode.Content = "작업 모드";
            bdItem.Background = new SolidColorBrush(Color.FromRgb(75, 215, 100));
        }
    }
}
