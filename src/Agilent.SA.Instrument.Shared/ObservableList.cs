/*
 * A List<T> that raises CollectionChanged only when Notify is called; Add, Remove and the other
 * List methods raise nothing on their own.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Agilent.SA.Instrument.Shared
{
    public class ObservableList<T> : List<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Notify()
        {
            if (CollectionChanged != null)
            {
                // Always reports Reset, so listeners must reread the whole list rather than apply
                // one change.
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
