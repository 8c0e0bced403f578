/*
 * Gathers data records in an observable list and relays each record's property-change and
 * validation events through its own PropertyChanged and Validation events, keeping the record as
 * sender. The list's CollectionChanged handler attaches the relay handlers to added or replacing
 * records and detaches them from removed or replaced ones. The DataRecords setter moves that hook
 * from the old list to the new one, and Clear detaches and clears each record before emptying the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIADataCollection : INotifyPropertyChanged
    {
        private ObservableCollection<VALVARIADataRecord> _dataRecords = new ObservableCollection<VALVARIADataRecord>();

        public VALVARIADataCollection()
        {
            // Hooks the list created by the field initializer, so records added from the start are
            // tracked.
            DataRecords.CollectionChanged += new NotifyCollectionChangedEventHandler(DataRecords_CollectionChanged);
        }

        #region Events

        #region Data Records Collection Change

        /// <summary>
        /// Keeps the per-record subscriptions in step with list membership; Move changes no
        /// membership and needs nothing.
        /// </summary>
        void DataRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (VALVARIADataRecord record in e.NewItems)
                {
                    record.PropertyChanged += new PropertyChangedEventHandler(rd_PropertyChanged);
                    record.Validation += new ValidationEventHandler(rd_Validation);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (VALVARIADataRecord record in e.OldItems)
                {
                    record.PropertyChanged -= new PropertyChangedEventHandler(rd_PropertyChanged);
                    record.Validation -= new ValidationEventHandler(rd_Validation);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replace entries are null-checked, so a slot set to or from null is skipped.
                foreach (VALVARIADataRecord record in e.OldItems)
                {
                    if (record != null)
                    {
                        record.PropertyChanged -= new PropertyChangedEventHandler(rd_PropertyChanged);
                        record.Validation -= new ValidationEventHandler(rd_Validation);
                    }
                }
                foreach (VALVARIADataRecord record in e.NewItems)
                {
                    if (record != null)
                    {
                        record.PropertyChanged += new PropertyChangedEventHandler(rd_PropertyChanged);
                        record.Validation += new ValidationEventHandler(rd_Validation);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset from ObservableCollection.Clear carries no OldItems, which is why Clear
                // detaches records itself before emptying the list.
                foreach (VALVARIADataRecord record in _dataRecords)
                {
                    record.PropertyChanged -= new PropertyChangedEventHandler(rd_PropertyChanged);
                    record.Validation -= new ValidationEventHandler(rd_Validation);
                }
            }
        }

        void rd_Validation(object sender, ValidationEventArgs e)
        {
            if (this.Validation != null)
            {
                // The record, not this collection, stays the sender, so a subscriber knows which
                // record raised the validation.
                this.Validation(sender, e);
            }
        }

        /// <summary>
        /// Re-raises a record change under the record as sender; if the args carry old and new
        /// values, fresh args are built with the same name and both values so subscribers can still
        /// read them.
        /// </summary>
        void rd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e is PropertyChangedWithValueEventArgs)
            {
                PropertyChangedWithValueEventArgs pgEvent = e as PropertyChangedWithValueEventArgs;
                if (pgEvent != null)
                {
                    this.NotifyPropertyChanged(sender, e.PropertyName, pgEvent.OldValue, pgEvent.NewValue);
                }
            }
            else
            {
                this.NotifyPropertyChanged(sender, e.PropertyName);
            }
        }

        #endregion Data Records Collection Change

        public ObservableCollection<VALVARIADataRecord> DataRecords
        {
            get { return _dataRecords; }
            set
            {
                if (_dataRecords != null)
                {
                    // Unsubscribing with a new delegate works because delegate removal matches on
                    // target and method, not on instance.
                    _dataRecords.CollectionChanged -= new NotifyCollectionChangedEventHandler(DataRecords_CollectionChanged);
                }
                _dataRecords = value;
                if (_dataRecords != null)
                {
                    _dataRecords.CollectionChanged += new NotifyCollectionChangedEventHandler(DataRecords_CollectionChanged);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event ValidationEventHandler        Validation;

        #endregion Events

        #region Methods

        private void NotifyPropertyChanged(Object sender, String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Builds PropertyChangedWithValueEventArgs from the property name and sets OldValue and
        /// NewValue after construction.
        /// </summary>
        private void NotifyPropertyChanged(Object sender, String info, object oldValue, object newValue)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedWithValueEventArgs(info) { OldValue = oldValue, NewValue = newValue });
            }
        }

        #endregion Methods

        /// <summary>
        /// Clears the records from the collection.
        /// </summary>
        public void Clear()
        {
            foreach (var dataRecord in _dataRecords)
            {
                dataRecord.PropertyChanged -= new PropertyChangedEventHandler(rd_PropertyChanged);
                dataRecord.Validation -= new ValidationEventHandler(rd_Validation);
                // Each record is cleared as well, after its handlers are gone, so changes it makes
                // while clearing are not relayed.
                dataRecord.Clear();
            }
            DataRecords.Clear();
        }
    }
}
