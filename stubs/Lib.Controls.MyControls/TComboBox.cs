// Stand-in for Lib.Controls.MyControls, which no registry serves: TComboBox, a combo box that
// raises SelectionChanging only when the user picks an item (not on setSelectindex, nor when its
// items are replaced). Without an ItemsSource it lists the EQ band types; the device gets
// index i as TypeFilter i + 1.
using System;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Lib.Controls
{
    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

    public class SelectionChangingEventArgs : EventArgs
    {
    }

    public class TComboBox : ComboBox
    {
        private static readonly string[] EqBandTypes = new string[] { "Peak", "Low Shelf", "High Shelf" };

        // Above zero while the selection changes for a reason other than the user's pick.
        private int quiet;

        public event SelectionChangingEventHandler SelectionChanging;

        /// <summary>
        /// Selects the item at index (-1 when out of range) without raising SelectionChanging.
        /// </summary>
        public void setSelectindex(int index)
        {
            quiet++;
            try
            {
                SelectedIndex = (index >= 0 && index < Items.Count) ? index : -1;
            }
            finally
            {
                quiet--;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (ItemsSource == null && Items.Count == 0)
                ItemsSource = EqBandTypes;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            quiet++;
            try
            {
                base.OnItemsChanged(e);
            }
            finally
            {
                quiet--;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (quiet > 0 || SelectedIndex < 0)
                return;
            SelectionChangingEventHandler handler = SelectionChanging;
            if (handler != null)
                handler(this, new SelectionChangingEventArgs());
        }
    }
}
