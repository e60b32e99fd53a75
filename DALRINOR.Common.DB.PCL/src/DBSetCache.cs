using DALRINOR.Common.DB.PCL;
using System;
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL
{
  /// <summary>
  /// A (non-generic) cache base class to help resolve recursion issues
  /// during cache refreshes.
  /// </summary>
  public class DBSetCache : IDBSetCache
  {
    /// <summary>
    /// Get the value object enumerator for this DBSetCache.
    /// 
    /// If the enumerator is null, this is an invalid cache
    /// (ie it will return zero results (and that is not accurate because we simply
    /// do not know.)
    /// </summary>
    public IEnumerable<Object> ValueObjects { get; protected set; }

    /// <summary>
    /// Reset the cache to become invalidated.
    /// </summary>
    public void Reset()
    {
      // Null is what marks the cache as invalid, which is different from an empty result.
      // Listeners therefore get Refreshed for a reset too, and must check IsPopulated instead of
      // assuming there is data.
      ValueObjects = null;
      OnRefreshed();
    }
    
    /// <summary>
    /// Gets called when the cache is refreshed (it can therefore be populated or empty.)
    /// </summary>
    public event EventHandler Refreshed;

    /// <summary>
    /// Gets called when the cache is refreshed (it can therefore be populated or empty.)
    /// </summary>
    protected virtual void OnRefreshed()
    {
      // Listeners run synchronously on the thread that called Reset or SetValues, so a slow
      // handler delays that caller.
      Refreshed?.Invoke(this, EventArgs.Empty);
    }
  }

  /// <summary>
  /// A generic cache helper object.
  /// 
  /// To cache one object type, create a property of the type DBSetCache[of ObjectType].
  /// Then elsewhere in code, call IsPopulated...
  /// </summary>
  public class DBSetCache<T>:DBSetCache where T :IEntityModel
  {
    /// <summary>
    /// Copies the items into a new list, so later changes to the source sequence do not reach the
    /// cache. A null values argument throws before the cache or its listeners are touched. An empty
    /// sequence gives a populated cache with zero items.
    /// </summary>
    public void SetValues(IEnumerable<T> values)
    {
      // A List<Object> is used because the base class exposes the items as IEnumerable<Object>,
      // which lets the non-generic cache be refreshed without knowing T.
      var objArray = new List<Object>();
      foreach (var value in values)
        objArray.Add(value);
      ValueObjects = objArray;
      OnRefreshed();
    }

    /// <summary>
    /// This getter is an enumerator for the caches.
    /// </summary>
    public IEnumerable<T> Values
    {
      get
      {
        // The getter is lazy. Reading Values on a reset cache throws only when the sequence is
        // first enumerated, because ValueObjects is null by then. Each item is cast back to T,
        // which holds as long as the list was filled only through SetValues.
        foreach (T item in ValueObjects)
          yield return item;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this cache has been populated or not.
    /// </summary>
    public bool IsPopulated
    {
      get
      {
        // A populated cache can still hold zero items. Only null means that nothing is known.
        return ValueObjects != null;
      }
    }
  }
}
