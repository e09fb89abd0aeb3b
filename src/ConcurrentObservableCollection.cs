/*
 * Wraps each mutating hook of ObservableCollection<T> (insert, remove, set, move, clear) and an
 * extra replace operation in the write lock of one ReaderWriterLockSlim, so writers on different
 * threads run one after another. The base class raises CollectionChanged inside those hooks, so
 * every event handler runs while the write lock is held. No read lock is taken anywhere in this
 * class, so indexer reads and enumeration go straight to the base collection. Dispose clears the
 * items and then disposes the lock, so any later mutation reaches a disposed lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using CollectionExtensions = DevExpress.Utils.CollectionExtensions;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// ConcurrentObservableCollection implements an ObservableCollection which can be implemented across different Threads. 
    /// The only difference is that the default Collection does not work on multiple Threads.
    /// Every Collection inheriting from this class shoud be Multithreaded.
    /// </summary>
    /// <typeparam name="T">Type of Data saved in the Collection.</typeparam>
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Threading-Object
        /// </summary>
        private readonly ReaderWriterLockSlim _lockSlim = new ReaderWriterLockSlim();
        /// <summary>
        /// Set once Dispose(bool) has run, so a second Dispose call returns without touching the
        /// lock that is already disposed.
        /// </summary>
        private bool _disposed;

        protected override void InsertItem(int index, T item)
        {
            // The lock is created with the default no-recursion policy. A CollectionChanged
            // handler that modifies this collection on the same thread would therefore get a
            // LockRecursionException instead of re-entering.
            _lockSlim.EnterWriteLock();
            try
            {
                base.InsertItem(index, item);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        protected override void RemoveItem(int index)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                base.RemoveItem(index);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        protected override void SetItem(int index, T item)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                base.SetItem(index, item);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                base.MoveItem(oldIndex, newIndex);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// The base implementation empties the list and raises a single Reset notification while
        /// this lock is held.
        /// </summary>
        protected override void ClearItems()
        {
            _lockSlim.EnterWriteLock();
            try
            {
                base.ClearItems();
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// Writes through the inner Items list instead of calling SetItem, because SetItem would
        /// try to take the write lock a second time on this thread. The Replace event is raised by
        /// hand with the new item, the old item and the index.
        /// </summary>
        protected virtual void ReplaceItem(int index, T newItem)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                T oldItem = Items[index];
                Items[index] = newItem;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem, index));
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// Disposes all class properties!
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all class properties!
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clear runs before the lock is disposed because it goes through ClearItems, which
                // still needs the write lock.
                Clear();
                _lockSlim.Dispose();
            }

            _disposed = true;
        }
    }
}
