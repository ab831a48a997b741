// Stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid), which no registry here serves:
// only the members that src/ uses, built on the WPF DataGrid. Each node of the view is a row,
// each GridColumn edits the property FieldName of the node's Content in place.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public class GridControl : DataGrid
    {
        TreeListView _view;

        public GridControl()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
        }

        public TreeListView View
        {
            get { return _view; }
            set
            {
                _view = value;
                ItemsSource = value.Nodes;
                ColumnWidth = value.AutoWidth ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto;
                HeadersVisibility = value.ShowIndicator ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column;
            }
        }
    }

    public class GridColumn : DataGridTextColumn
    {
        string _fieldName;

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                _fieldName = value;
                Binding = new Binding("Content." + value);
            }
        }
    }

    public class TreeListView
    {
        public bool AutoWidth { get; set; }
        public bool ShowIndicator { get; set; }
        public ObservableCollection<TreeListNode> Nodes { get; } = new ObservableCollection<TreeListNode>();
    }

    public class TreeListNode
    {
        public object Content { get; set; }
    }
}
