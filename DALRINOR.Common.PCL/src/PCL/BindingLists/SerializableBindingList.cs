using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DALRINOR.Common.PCL.BindingLists
{
    /// <summary>
    /// A generic binding list which supports XML and Binary serialization while
    /// maintaining its event hook-ups.
    /// 
    /// Elements in the list must also be serializable
    /// </summary>
    [Serializable]
    public class SerializableBindingList<T> : BindingList<T>
    {
        public SerializableBindingList() 
            : base()
        {
        }

        public SerializableBindingList(IList<T> items) 
            : base(items)
        {
        }

        public SerializableBindingList(IEnumerable<T> items)
            : base(items.ToList())
        {
        }

        /// <summary>
        /// Invoked automatically after a deserialization occurs
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // re-setting every item re-establishes the item event hook-ups
            // that are not carried through deserialization
            List<T> copy = new List<T>(this.Items);
            // SetItem writes into Items, so the loop walks a copy rather than the collection it
            // changes.
            bool oldraiselistchangedevents = RaiseListChangedEvents;

            try
            {
                // Turned off so re-setting raises no per-item change events. The old setting is
                // restored in finally.
                RaiseListChangedEvents = false; // we don't need these triggered for this
                int i = 0;
                foreach (T item in copy)
                {
                    // base.SetItem is called non-virtually, so overrides in derived lists do not
                    // run during deserialization.
                    base.SetItem(i++, item);
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped, with the original kept as the inner exception.
                throw new Exception("Failed reestablishing event hookups on deserialization", ex);
            }
            finally
            {
                RaiseListChangedEvents = oldraiselistchangedevents;
            }
        }
    }
}
