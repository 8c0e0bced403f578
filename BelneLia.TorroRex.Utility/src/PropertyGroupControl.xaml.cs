/*
 * Shows property groups in a tree and places its adorner vertically. The constructor fills the
 * tree with two fixed groups, "group1" and "group2", each holding properties "pro1" and "pro2", so
 * the tree never starts empty. ItemsSource is set after InitializeComponent, when treeViewGroup
 * exists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for PropertyGroupControl.xaml
    /// </summary>
    public partial class PropertyGroupControl : UserControl, ICalculatePosition
    {
        public PropertyGroupControl()
        {
            this.InitializeComponent();
            // A new list is built on each construction, so instances share no group objects.
            List<VALVARIAPropertyGroup> source = new List<VALVARIAPropertyGroup>();
            VALVARIAPropertyGroup group = new VALVARIAPropertyGroup()
            {
                Name = "group1"
            };

            group.Properties.Add(new VALVARIAProperty()
            {
                Name = "pro1"
            });
            group.Properties.Add(new VALVARIAProperty()
            {
                Name = "pro2"
            });

            var group2 = new VALVARIAPropertyGroup()
            {
                Name = "group2"
            };

            group2.Properties.Add(new VALVARIAProperty()
            {
                Name = "pro1"
            });
            group2.Properties.Add(new VALVARIAProperty()
            {
                Name = "pro2"
            });

            source.Add(group);
            source.Add(group2);

            this.treeViewGroup.ItemsSource = source;
        }

        /// <summary>
        /// Positioning is delegated to a fresh VerticalAdorning on each call, so the control keeps
        /// no placement state between calls.
        /// </summary>
        public Point CalculateAdornerLocation(AFAMUIElementAdorner<Control> adorner, System.Windows.Controls.DataGrid xamDataGrid, Control cvp)
        {
            ICalculatePosition calculate = new VerticalAdorning();
            return calculate.CalculateAdornerLocation(adorner, xamDataGrid, cvp);
        }
    }
}
