/*
 * Wraps a List<T> behind ICollection<T> and the two change-notification interfaces, but Add,
 * Remove and Clear raise no event. Callers change the collection and then dispose the object
 * returned by DeferRefresh. Disposing it raises property changes for Count, Item and Item[] and
 * then a single Reset collection change, so listeners see one refresh per batch instead of one
 * event per item.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
/// Stellt eine Collection bereit die auch Property Change Events bei Änderungen
/// generiert.
/// </summary>
/// <typeparam name="T"></typeparam>
public class DeferrableCollection<T> : ICollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
    public DeferrableCollection()
    {
        InnerCollection = new List<T>();
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// An index at or past Count yields default(T) instead of throwing; a negative index still goes
    /// to the list.
    /// </summary>
    public T this[int index] => InnerCollection.Count <= index ? default : InnerCollection[index];

    public int Count => InnerCollection.Count;

    private List<T> InnerCollection { get; }

    public bool IsReadOnly => false;

    public void Add(T item)
    {
        InnerCollection.Add(item);
    }

    public void Clear()
    {
        InnerCollection.Clear();
    }

    public bool Contains(T item)
    {
        return InnerCollection.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        InnerCollection.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Meant for a using block around a batch of changes: nothing is raised when this is called,
    /// only when the returned object is disposed.
    /// </summary>
    public DeferrableObject DeferRefresh()
    {
        return new DeferrableObject(this);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return InnerCollection.GetEnumerator();
    }

    public bool Remove(T item)
    {
        return InnerCollection.Remove(item);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return InnerCollection.GetEnumerator();
    }

    public class DeferrableObject : IDisposable
    {
        public DeferrableObject(DeferrableCollection<T> collection)
        {
            Collection = collection;
        }

        private DeferrableCollection<T> Collection { get; }

        /// <summary>
        /// The nested class may invoke the outer class's field-like events directly. Reset tells
        /// listeners to reread everything, since no per-item change list is kept. Disposing twice
        /// raises the whole set twice.
        /// </summary>
        public void Dispose()
        {
            if (Collection.PropertyChanged != null)
            {
                Collection.PropertyChanged(Collection, new PropertyChangedEventArgs("Count"));
                Collection.PropertyChanged(Collection, new PropertyChangedEventArgs("Item"));
                Collection.PropertyChanged(Collection, new PropertyChangedEventArgs("Item[]"));
            }

            Collection.CollectionChanged?.Invoke(Collection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
