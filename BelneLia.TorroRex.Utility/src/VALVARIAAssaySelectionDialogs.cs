using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Picks the property and unit of a VALVARIALimitedCutPropertyVM, from the property list in
    /// the application's container.
    /// </summary>
    public class VALVARIALimitedPropertyPicker : StackPanel
    {
        private readonly ComboBox _properties = new ComboBox { Margin = new Thickness(4), MinWidth = 200 };
        private readonly ComboBox _units = new ComboBox { Margin = new Thickness(4), MinWidth = 200 };
        private readonly VALVARIALimitedCutPropertyVM _viewModel;

        public VALVARIALimitedPropertyPicker(VALVARIALimitedCutPropertyVM viewModel)
        {
            _viewModel = viewModel;
            IValvariaPropertyList list = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaPropertyList>();
            _properties.ItemsSource = list.Properties.OrderBy(p => p.Name).ToList();
            _properties.DisplayMemberPath = "Name";
            _properties.SelectedItem = list.Properties.FirstOrDefault(p => p.Name == viewModel.PropRealName);
            _properties.SelectionChanged += (s, e) => ShowUnits();
            Children.Add(_properties);
            Children.Add(_units);
            ShowUnits();
            _units.SelectedItem = viewModel.PropUnitSelectItem;
        }

        public IValvariaProperty SelectedProperty
        {
            get { return _properties.SelectedItem as IValvariaProperty; }
        }

        /// <summary>
        /// Writes the choice into the view model; Changed tells whether it differs.
        /// </summary>
        public void Apply()
        {
            IValvariaProperty property = SelectedProperty;
            if (property == null) return;
            string unit = _units.SelectedItem as string;
            _viewModel.Changed = _viewModel.PropRealName != property.Name || _viewModel.PropUnitSelectItem != unit;
            _viewModel.PropRealName = property.Name;
            _viewModel.PropSelectItem = string.IsNullOrEmpty(property.Description) ? property.Name : property.Description;
            _viewModel.PropUnitList = (List<string>)_units.ItemsSource;
            _viewModel.PropUnitSelectItem = unit;
            _viewModel.SaveThisProp = true;
        }

        private void ShowUnits()
        {
            IValvariaProperty property = SelectedProperty;
            List<string> units = property == null || property.Units == null ? new List<string>() : property.Units.Values.Select(u => u.Name).ToList();
            _units.ItemsSource = units;
            _units.SelectedItem = property != null && property.DefaultUnit != null ? property.DefaultUnit.Name : units.FirstOrDefault();
        }
    }

    /// <summary>
    /// The dialog that changes the property or unit of a library manager column.
    /// </summary>
    public class VALVARIALimitedPropertyDialog : Window
    {
        public VALVARIALimitedPropertyDialog(VALVARIALimitedCutPropertyVM viewModel)
        {
            Title = VALVARIAShellResource.Shell_ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            VALVARIALimitedPropertyPicker picker = new VALVARIALimitedPropertyPicker(viewModel);
            Button ok = new Button { Content = viewModel.ButtonContent ?? "OK", MinWidth = 75, Margin = new Thickness(4), IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) =>
            {
                picker.Apply();
                DialogResult = true;
            };
            picker.Children.Add(ok);
            Content = picker;
        }
    }

    /// <summary>
    /// The content of the add-column window: a property column and the assay description items
    /// to show. OK stores the property when one is picked and marks the descriptions for
    /// insertion when one of them changed.
    /// </summary>
    public class VALVARIALimitedPropertyOrDescriptionDialog : UserControl, IValvariaGenericWindowContent
    {
        private readonly VALVARIALimitedPropertyPicker _picker;

        public VALVARIALimitedPropertyOrDescriptionDialog(VALVARIALimitedCutPropertyVM viewModel, VALVARIAAssayDescriptionVM descriptions)
        {
            _picker = new VALVARIALimitedPropertyPicker(viewModel);
            foreach (VALVARIAAssayDescriptionViewModel item in descriptions.AssayDescriptions)
            {
                CheckBox box = new CheckBox { Content = item.DescriptionName, IsChecked = item.IsChecked, Margin = new Thickness(4, 2, 4, 2) };
                VALVARIAAssayDescriptionViewModel description = item;
                box.Click += (s, e) =>
                {
                    description.IsChecked = box.IsChecked == true;
                    description.IsChanged = true;
                };
                _picker.Children.Add(box);
            }
            Content = _picker;
            OKCommand = new DelegateCommand<object>(o =>
            {
                _picker.Apply();
                descriptions.Insert = descriptions.AssayDescriptions.Any(d => d.IsChanged);
            });
        }

        public ICommand OKCommand { get; private set; }

        public Control GetUI()
        {
            return this;
        }

        public bool CanClose()
        {
            return true;
        }
    }

    /// <summary>
    /// Which assays to export and to which folder. FileNameFormat names a file after an assay,
    /// e.g. "{0}.csv".
    /// </summary>
    public class VALVARIAAssaySelectionVM
    {
        public VALVARIAAssaySelectionVM(Dictionary<string, bool> nameCheckDic, string fileNameFormat)
        {
            NameCheckDic = nameCheckDic;
            FileNameFormat = fileNameFormat;
            FileLocation = Directory.GetCurrentDirectory();
        }

        public Dictionary<string, bool> NameCheckDic { get; private set; }
        public string FileNameFormat { get; private set; }
        public string FileLocation { get; set; }
        public bool Export { get; set; }

        public List<string> GetCheckedAssayNames()
        {
            return NameCheckDic.Where(p => p.Value).Select(p => p.Key).ToList();
        }
    }

    /// <summary>
    /// Lets the user tick assays and type the export folder; Export closes it for exporting.
    /// </summary>
    public class VALVARIAAssaySelectionDialog : Window
    {
        public VALVARIAAssaySelectionDialog(VALVARIAAssaySelectionVM viewModel)
        {
            Title = VALVARIAShellResource.Shell_ProductName;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            foreach (string name in viewModel.NameCheckDic.Keys.ToList())
            {
                CheckBox box = new CheckBox { Content = name, IsChecked = viewModel.NameCheckDic[name], Margin = new Thickness(2) };
                string assay = name;
                box.Click += (s, e) => viewModel.NameCheckDic[assay] = box.IsChecked == true;
                panel.Children.Add(box);
            }
            TextBox folder = new TextBox { Text = viewModel.FileLocation, Margin = new Thickness(2, 8, 2, 2) };
            panel.Children.Add(folder);
            Button export = new Button { Content = "Export", MinWidth = 75, Margin = new Thickness(2), IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            export.Click += (s, e) =>
            {
                viewModel.FileLocation = folder.Text;
                viewModel.Export = true;
                Close();
            };
            panel.Children.Add(export);
            Content = panel;
        }
    }

    /// <summary>
    /// The assays of the current case, all of them or those named in AssayNames, for picking in
    /// AssaySelectionGridControl.
    /// </summary>
    public class VALVARIAAssaySelectionViewModel : VALVARIABasicViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        private BindingDataTable _table;

        public VALVARIAAssaySelectionViewModel()
        {
            Type = "VALVARIAAssaySelectionViewModel";
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public List<string> AssayNames { get; set; }

        public BindingDataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Table"));
            }
        }

        public override void BuildData()
        {
            Build(a => true);
        }

        public void BuildDataByAssayNames()
        {
            Build(a => AssayNames.Contains(a.Name));
        }

        private void Build(System.Func<IValvariaAssay, bool> include)
        {
            IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            VALVARIADataCollection rows = new VALVARIADataCollection();
            if (valvariaCase != null)
            {
                foreach (IValvariaAssay assay in valvariaCase.Assays.Where(include))
                {
                    VALVARIADataRecord record = new VALVARIADataRecord { Tag = assay };
                    record.DataColumns.Add(assay.Name);
                    rows.DataRecords.Add(record);
                }
            }
            BindingDataTable table = new BindingDataTable(new[] { new BindingDataColumn("[0]") { Header = VALVARIABasicScreensResource.TextAssay, IsReadOnly = true } });
            table.ItemsSource = rows.DataRecords;
            Table = table;
        }
    }
}
