/*
 * Keeps a row's column values in an observable collection and exposes them through a position
 * indexer for binding. An indexer write first raises Validation, and only if that allows it,
 * stores the value and raises PropertyChanged with the old and new values. Any collection change
 * raises "Item[]" so bindings re-read all indexed values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace BelneLia.TorroRex.UI.Infrastructure
{
  [Serializable]
	public class VALVARIADataRecord : INotifyPropertyChanged
	{
		private ObservableCollection<object> _dataColumns=new ObservableCollection<object>();
    public VALVARIADataRecord()
    {
      DataColumns.CollectionChanged += DataColumns_CollectionChanged;
    }

    void DataColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged("Item[]");
    }

    /// <summary>
    /// Detaches only the change handler; the stored values stay in the collection.
    /// </summary>
    public void Clear()
    {
      DataColumns.CollectionChanged-=DataColumns_CollectionChanged;
    }
    
    public ObservableCollection<object> DataColumns
    {
      get { return _dataColumns; }
      set
      {
        _dataColumns = value; 
        NotifyPropertyChanged("DataColumns");
      }}
    
    public object this[int index]
    {
      get
      {
        // An out-of-range index reads as null and is ignored on write, so with three columns index
        // 3 returns null.
        if(index>=0&&index<DataColumns.Count())
        return DataColumns[index];
        return null;
      }
      set
      {
        if (index >= 0 && index < DataColumns.Count())
        {
          var oldVal = DataColumns[index];
          // The bracketed index is the property name, so writing index 2 reports "[2]" to
          // validation and change listeners.
          if (DoValidation("["+index+"]", oldVal, value))
          {
            DataColumns[index] = value;
            NotifyPropertyChanged("["+index+"]", oldVal, value);
          }
        }
      }
    }
		
		public object Tag { get; set; }

		#region Events

		#region NotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private void NotifyPropertyChanged(string info, object oldValue, object newValue)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new  PropertyChangedWithValueEventArgs(info){ OldValue = oldValue, NewValue = newValue});
			}
		}

		#endregion

		#region Validation

		public event ValidationEventHandler Validation;

		/// <summary>
		/// With no Validation handler every write is accepted; otherwise the Result left on the
		/// shared args after all handlers run decides.
		/// </summary>
		private bool DoValidation(string info, object oldValue, object newValue)
		{
			if (Validation != null)
			{
				var ev = new ValidationEventArgs(info) {OldValue = oldValue, NewValue = newValue};
				Validation(this, ev);
				return ev.Result;
			}
			return true;
		}
		#endregion
		#endregion

    /// <summary>
    /// Acts on the collection DataColumns holds now, so a collection assigned through the setter
    /// gets the handler only through this call.
    /// </summary>
    public void SubscribeCollectionChanged()
    {
      if(DataColumns==null)
        return;
      DataColumns.CollectionChanged += DataColumns_CollectionChanged;
    }

    public void UnsubscribeCollectionChanged()
    {
      if (DataColumns == null)
        return;
      DataColumns.CollectionChanged -= DataColumns_CollectionChanged;
    }
	}
}
