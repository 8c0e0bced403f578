namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Windows;

    using BelneLia.TorroRex.GridControls;

    /// <summary>
    /// Provides extension methods for the read-only flag of a grid cell.
    /// </summary>
    public static class VALVARIAGridDataCellExtensions
    {
        /// <summary>
        /// Gets <code>IsCellContentReadOnly</code> value.
        /// </summary>
        /// <param name="cell">GC data cell.</param>
        /// <returns>The flag, or null when there is no cell.</returns>
        public static bool? GetIsCellContentReadOnly(this GridControlCell cell)
        {
            // A null cell gives null instead of a value, because the attached-property getter
            // reads the object directly and cannot take null.
            return cell == null ? (bool?)null : VALVARIAGridControlCellBehavior.GetIsCellContentReadOnly(cell);
        }

        /// <summary>
        /// Sets content read only flag.
        /// </summary>
        /// <param name="cell">GC data cell.</param>
        /// <param name="isCellContentReadOnly">Flag.</param>
        public static void SetIsCellContentReadOnly(this GridControlCell cell, bool isCellContentReadOnly)
        {
            // Unlike the getter, no null check here, so a null cell goes straight to the
            // attached-property setter.
            VALVARIAGridControlCellBehavior.SetIsCellContentReadOnly(cell, isCellContentReadOnly);
        }
    }

    /// <summary>
    /// Property and static methods for setting dependency property.
    /// </summary>
    public class VALVARIAGridControlCellBehavior
    {
        #region  Dependency Properties
        /// <summary>
        /// DP for the cell content read only flag.
        /// </summary>
        public static readonly DependencyProperty IsCellContentReadOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsCellContentReadOnly",
                typeof(bool),
                typeof(GridControlCell),
                new PropertyMetadata(false, OnIsCellContentReadOnlyPropertyChanged)); // end DP
        #endregion

        #region Property Methods
        /// <summary>
        /// Gets <code>IsCellContentReadOnly</code> value.
        /// </summary>
        /// <param name="obj">Dependency object.</param>
        /// <returns>The flag.</returns>
        public static bool GetIsCellContentReadOnly(DependencyObject obj)
        {
            // The cast never sees null because the property is registered as bool with a false
            // default; a cell never set reads false.
            return (bool)obj.GetValue(IsCellContentReadOnlyProperty);
        }

        /// <summary>
        /// Sets content read only flag.
        /// </summary>
        /// <param name="obj">GC data cell.</param>
        /// <param name="value">Flag.</param>
        public static void SetIsCellContentReadOnly(DependencyObject obj, bool value)
        {
            // Setting the same value again does not raise the change callback, because WPF only
            // notifies on an actual change.
            obj.SetValue(IsCellContentReadOnlyProperty, value);
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Runs on every effective change of the flag; its body is empty, so changing the flag does
        /// nothing beyond storing it.
        /// </summary>
        private static void OnIsCellContentReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
