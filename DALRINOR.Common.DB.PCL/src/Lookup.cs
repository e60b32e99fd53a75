using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using DALRINOR.Common.DB.PCL.DAL;
using DALRINOR.Common.Extensions.PCL;


namespace DALRINOR.Common.DB.PCL
{
  /// <summary>
  /// A read-only BindingList of lookup values loaded from the one source chosen by the constructor,
  /// kept in SortOrder and reloaded wholesale by Refresh. Table and enum sources also need a T
  /// constructor whose parameters fit a row's values.
  /// </summary>
  public class Lookup<T> : BindingList<T>, ILookup<T> where T : LookupValue, new()
  {
    /// <summary>
    /// Records which constructor was used; Refresh switches on it to pick the loader. String and
    /// Invoker both load through RefreshFromDataTable.
    /// </summary>
    private enum DataTableAcquisition { String, Invoker, Enum, Decorated, Values, DBSet };

    #region Constructors

    /// <summary>
    /// From a datasource
    /// </summary>
    /// <param name="selectSql">sql string</param>
    /// <param name="connectionProvider"></param>
    /// <example>
    /// Lookup lkp = new Lookup("SELECT Prefix_ID as ID, Prefix as Name, Prefix_Abbreviation as Abbreviation, Prefix_Description as Description FROM dbo.Lkup_PER_Name_Prefix", new SqlConnectionString());
    /// </example>
    public Lookup(string selectSql, IDBConnectionProvider connectionProvider)
    {
      if (String.IsNullOrEmpty(selectSql))
        throw new ArgumentNullException("selectSql");
      if (connectionProvider == null)
        throw new ArgumentNullException("connectionProvider");

      _SelectSql = selectSql;
      _ConnectionProvider = connectionProvider;
      _Acquisition = DataTableAcquisition.String;

      // The Allow flags only limit binding clients; Refresh still reloads through Clear and Add,
      // which they do not block. Refresh runs here, so construction fails if the first load fails.
      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;
      Refresh();
    }

    /// <summary>
    /// From a datasource
    /// </summary>
    /// <param name="tableFunc">The <see cref="Func{TResult}"/> which returns "select * from dbo.?"</param>
    /// <param name="impl">The underlying implementation of the datastore to which the tableFunc references.</param>
    public Lookup(Func<DataTable> tableFunc, SqlImplementation impl)
    {
      if (tableFunc == null)
        throw new ArgumentNullException("selectSql");

      _DataTableInvoker = tableFunc;
      _Acquisition = DataTableAcquisition.Invoker;
      _Implementation = impl;

      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;
      Refresh();
    }

    /// <summary>
    /// From an enumeration
    /// </summary>
    /// <example>
    /// Lookup lkp = new Lookup(typeof{enum});
    /// </example>
    public Lookup(Type enumType)
    {
      // Enum.GetValues throws on the first Refresh when enumType is not an enum, so construction
      // fails with the wrapped exception.
      _EnumType = enumType;
      _Acquisition = DataTableAcquisition.Enum;

      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;
      Refresh();
    }

    /// <summary>
    /// A lookup from an IDBSet instance.
    /// <remarks>
    /// The IDBSet instance SHOULD be constructed with all of the 
    /// necessary framework to provide the values your lookup
    /// provides.
    /// </remarks>
    /// </summary>
    public Lookup(IDBSet dbSet)
    {
      _DBSet = dbSet;
      _Acquisition = DataTableAcquisition.DBSet;

      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;
      Refresh();
    }

    /// <summary>
    /// Designed to use DataBaseIntent
    /// </summary>
    /// <param name="connectionProvider">ConnectionProvider to the data source</param>
    /// <example>
    /// Lookup lkp = new Lookup(new SqlConnectionProvider<T>(
    ///         new SqlConnectionString(
    ///            "LookupConnectionString"), new SqlStoredProcedureFactory()));
    /// </example>
    public Lookup(IDBConnectionProvider connectionProvider)
    {
      _Acquisition = DataTableAcquisition.Decorated;
      _ConnectionProvider = connectionProvider;
      // connectionProvider must be non-null, as its Implementation is read here.
      _Implementation = connectionProvider.Implementation;

      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;
      Refresh();
    }

    /// <summary>
    /// Makes a lookup from an in-code collection of values,
    /// if you require some values to be hardcoded, when the
    /// values are stored in some code constants, this is a way
    /// of loading them into a List, which the Lookup
    /// decorates (and now it can participate in the lookup itself)
    /// and it is based on a BindingList.
    /// </summary>
    /// <param name="values"></param>
    protected Lookup(IEnumerable<T> values)
    {
      // Kept as given and re-enumerated on every Refresh, so a lazy sequence is evaluated again
      // each time.
      _Values = values;
      _Acquisition = DataTableAcquisition.Values;

      AllowEdit = false;
      AllowNew = false;
      AllowRemove = false;


      Refresh();
    }

    #endregion

    #region BindingList Overrides

    /// <summary>
    /// Raises the <see cref="E:System.ComponentModel.BindingList`1.AddingNew"/> event.
    /// </summary>
    /// <returns>
    /// The new item added to the list.
    /// </returns>
    protected override object AddNewCore()
    {
      return base.AddNewCore();
    }

    /// <summary>
    /// Clears the items.
    /// </summary>
    protected override void ClearItems()
    {
      base.ClearItems();
    }

    /// <summary>
    /// Called by the owner of the list when the process of adding a new item is completed.
    /// </summary>
    /// <param name="itemIndex">The index of the item that was added.</param>
    public override void EndNew(int itemIndex)
    {
      base.EndNew(itemIndex);
    }

    /// <summary>
    /// Inserts the item.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    protected override void InsertItem(int index, T item)
    {
      base.InsertItem(index, item);
    }

    /// <summary>
    /// Removes the item.
    /// </summary>
    /// <param name="index">The index.</param>
    protected override void RemoveItem(int index)
    {
      base.RemoveItem(index);
    }

    /// <summary>
    /// Sets the item.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    protected override void SetItem(int index, T item)
    {
      base.SetItem(index, item);
    }

    #endregion

    #region Properties

    /// <summary>
    /// IDBConnectionProvider for client managed lookups, others may be NULL...
    /// </summary>
    public IDBConnectionProvider ConnectionProvider
    {
      [DebuggerStepThrough]
      get { return _ConnectionProvider; }
    }

    /// <summary>
    /// Select Sql for client managed lookups, others may be NULL...
    /// </summary>
    public string SelectSql
    {
      [DebuggerStepThrough]
      get { return _SelectSql; }
    }

    /// <summary>
    /// The order in which the values are kept; changing it re-sorts the items.
    /// </summary>
    public ListSortDirection SortOrder
    {
      get { return _SortOrder; }
      set
      {
        // Re-sorting only on an actual change avoids clearing and re-adding every item. The
        // default is Ascending, the zero value of ListSortDirection.
        if (_SortOrder != value)
        {
          _SortOrder = value;
          SortItems();
        }
      }
    }
    
    #endregion

    #region Methods

    /// <summary>
    /// Allows you to determine if a specific ID exists within the lookup values.
    /// </summary>
    /// 
    /// <param name="id">an <see cref="T:System.Object"/></param>
    ///
    /// <returns>
    /// <c>True</c> if it is found; otherwise <c>False</c>.
    /// </returns>
    public bool ContainsID(int id)
    {
      // May trigger a full Refresh through GetByID when the ID is absent.
      var lkpValue = GetByID(id);
      return lkpValue != null;
    }

    /// <summary>
    /// Allows you to locate a specific lookup based on the ID value of the lookup.
    /// 
    /// If you know it is there, but it isn't, it will call Refresh to be
    /// sure it is present in the current context.
    /// </summary>
    /// 
    /// <param name="id">an <see cref="T:System.Object"/></param>
    /// 
    /// <returns>
    /// <c>LookupValue</c> if it is found; otherwise <c>NULL</c>.
    /// </returns>
    public T GetByID(int id)
    {
      var t = this.FirstOrDefault(item => item.ID.Equals(id));
      // A miss reloads the whole lookup once and searches again, so each lookup of an absent ID
      // costs a trip to the source. Refresh failures are traced and swallowed, leaving null. Enum
      // lookups reload from their cache, so for them a miss stays a miss.
      if (t == null)
      {
        //Forces a refresh if it is applicable to the lookup, otherwise a NULL will be returned.
        //Added 6/28/2013 for cases where lookup has been changed.
        try
        {
          this.Refresh();
          t = (this.FirstOrDefault(item => item.ID.Equals(id)));//hope we get one post refresh...
        }
        catch (Exception ex)
        {
          Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") refreshing lookup: " + ex.ToString(), typeof(Lookup<T>).Name);
        }
      }
      return t;
    }

    /// <summary>
    /// Sorts the items according to the member variable directive
    /// of SortOrder; setting SortOrder changes the order of the items
    /// by calling this method.
    /// </summary>
    private void SortItems()
    {
      // Clear is used because RemoveItem throws NotSupportedException while AllowRemove is false.
      // Unlike Refresh, list change events stay on here, so binders see a reset followed by one
      // Add per item.
      var values = this.ToList();
      Clear();

      IEnumerable<T> valuesOrdered;
      switch (SortOrder)
      {
        case ListSortDirection.Ascending:
          // Uses the same key as Refresh; both must change together to keep one order.
          valuesOrdered = values.OrderBy((t) => t.DefaultOrder(t, SortOrder));
          break;
        case ListSortDirection.Descending:
          valuesOrdered = values.OrderByDescending((t) => t.DefaultOrder(t, SortOrder));
          break;
        default:
          // Reached only for a SortOrder outside the two defined values.
          throw new ArgumentOutOfRangeException();
      }
      foreach (T item in valuesOrdered)
      {
        Add(item);
      }
    }

    /// <summary>
    /// When looking at the selectSql table name, we need to know what table the lookup is representing,
    /// usually this is the last table or last item in a join, but for right now, we just handle the logic for
    /// the normal case of "select * from dbo.table".
    /// </summary>
    /// <returns>string value of table name</returns>
    public string GetLookupTableName()
    {
      // Takes the first token after the first "from" followed by non-word characters,
      // case-insensitively, including any schema prefix. Example: "... FROM
      // dbo.Lkup_PER_Name_Prefix" yields "dbo.Lkup_PER_Name_Prefix". SelectSql is null for lookups
      // not built from a SQL string, and Regex.Match throws ArgumentNullException on null.
      Match sqlSelectTableExactMatch = Regex.Match(SelectSql, @"from\W+(?<table>\S+)", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
      if (sqlSelectTableExactMatch.Success)
      {
        return sqlSelectTableExactMatch.Groups["table"].Value;
      }
      // Returns this marker text instead of throwing when no "from" is found, so callers must
      // check for it.
      return "***[UNMATCHED TABLE NAME]***";
    }


    /// <summary>
    /// Gets the index of an item.
    /// </summary> 
    /// <param name="value">the value of the object we are seeking in the lookups.</param> 
    /// <returns>the int for the position in the lookups (if it is present)</returns>
    public int IndexOf(object value)
    {
      // A value that is not a T throws InvalidCastException; null is searched for as null.
      var item = (T)value;

      IList<T> thisList = this;

      return thisList.IndexOf(item);
    }

    /// <summary>
    /// Refreshes the underlying lookup values from the source the lookup was constructed with.
    /// </summary>
    public void Refresh()
    {
      // ResetBindings 6/13/2013
      bool raiseChanged = RaiseListChangedEvents;
      // List change events are off while reloading so binders do not see one event per item. The
      // finally block restores the caller's setting even on failure, and ResetBindings then sends
      // a single reset.
      try
      {
        AddingNew += (sender, args) => { };
        RaiseListChangedEvents = false;
        // Clear rather than removal, since RemoveItem throws while AllowRemove is false. The list
        // stays empty if loading below fails.
        Clear();

        List<T> values;
        switch (_Acquisition)
        {
          case DataTableAcquisition.String:
          case DataTableAcquisition.Invoker:
            values = RefreshFromDataTable();
            break;
          case DataTableAcquisition.Enum:
            values = RefreshFromEnum();
            break;
          case DataTableAcquisition.Decorated:
            values = RefreshFromDecoration();
            break;
          case DataTableAcquisition.Values:
            // ToList copies the items, so the source sequence itself is not bound.
            values = _Values.ToList();
            break;
          case DataTableAcquisition.DBSet:
            values = new List<T>();
            // Every retrieved object must be a T; any other type throws InvalidCastException,
            // which is wrapped below.
            var objects = _DBSet.Retrieve();
            foreach (object item in objects)
            {
              values.Add((T)item);
            }
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        IEnumerable<T> valuesOrdered;
        switch (SortOrder)
        {
          case ListSortDirection.Ascending:
            // Ordered by the key each value supplies; OrderBy is stable, so ties keep their load
            // order.
            valuesOrdered = values.OrderBy((t) => t.DefaultOrder(t, SortOrder));
            break;
          case ListSortDirection.Descending:
            valuesOrdered = values.OrderByDescending((t) => t.DefaultOrder(t, SortOrder));
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        foreach (T item in valuesOrdered)
        {
          Add(item);
        }
      }
      catch (Exception ex)
      {
        // Every load or sort failure is rethrown with the lookup type named and the original as
        // the inner exception.
        var msg = string.Format("Exception occured while trying to repopulate the Lookup for {0} values.", typeof(T));
        throw new Exception(msg, ex);
      }
      finally
      {
        RaiseListChangedEvents = raiseChanged;
      }
      // Reached only after a successful load, so Refreshed and RefreshCompleted never fire for a
      // failed one.
      ResetBindings();
      OnRefreshed();
    }

    /// <summary>
    /// Occurs when the lookup has loaded and sorted all of its values.
    /// </summary>
    public event EventHandler Refreshed;

    /// <summary>
    /// Occurs when the lookup has refreshed its underlying structures.
    /// </summary>
    public event EventHandler RefreshCompleted;

    /// <summary>
    /// Refreshes from a GenericDAL decorated LookupValue T.
    /// </summary>
    /// <returns>a new List of T</returns>
    private List<T> RefreshFromDecoration()
    {
      // The DAL is built on first use and reused. The provider's LanguageService must be an
      // ISQLLanguageService, or the cast throws.
      if (_LookupDal == null)
      {
        _LookupDal = ((ISQLLanguageService)ConnectionProvider.LanguageService).GenericSQLDAL<T>(ConnectionProvider);
      }

      var values = _LookupDal.Retrieve();
      return values;
    }

    /// <summary>
    /// Refreshes from an enumeration, as long as the LookupValue
    /// derivative supports the construction from these values.
    /// </summary>
    /// <returns>a new List of T</returns>
    private List<T> RefreshFromEnum()
    {
      // Enum values are built once, and later Refreshes reuse the same instances, so an enum
      // lookup never changes after its first load.
      if (_EnumCache != null)
        return _EnumCache;
      var arr = Enum.GetValues(_EnumType);
      var vals = new List<object[]>();
      foreach (Enum e in arr)
      {
        // Each value becomes (int, description), so T needs a constructor taking an int and a
        // string. Convert.ToInt32 throws OverflowException for enum values outside int range.
        vals.Add(new object[] { Convert.ToInt32(e), e.Description(_EnumType) });
      }

      var retVals = new List<T>();
      foreach (object[] os in vals)
      {
        T lkp = (T)Activator.CreateInstance(typeof(T), os);
        retVals.Add(lkp);
      }
      _EnumCache = retVals;
      return retVals;
    }

    /// <summary>
    /// Refreshes from a data table, we need an enumeration of the columns to
    /// help us figure out what constructor we should call.
    /// </summary>
    /// <returns>List&lt;T&gt;</returns>
    private List<T> RefreshFromDataTable()
    {
      string columnTypeNames = "";
      var vals = new List<object[]>();


      using (DataTable dt = _Acquisition == DataTableAcquisition.String
                              ? DALUtils.Inline.GetDataTable(ConnectionProvider, true, SelectSql, null)
                              : _DataTableInvoker.Invoke())
      {
        foreach (DataColumn dc in dt.Columns)
        {
          // Only feeds the error message when no constructor fits. Example: "ID: System.Int32,
          // Name: System.String", where the Trim removes the trailing separator.
          columnTypeNames = columnTypeNames + dc.ColumnName + ": " + dc.DataType.FullName + ", ";
        }
        columnTypeNames = columnTypeNames.Trim(',', ' ');

        // Per-cell normalization runs for SQL-string lookups only when the implementation is
        // Undefined and rows exist, and for callback lookups only on Sqlite.
        bool firstTypeCheck = _Acquisition == DataTableAcquisition.String
                              ? _Implementation == SqlImplementation.Undefined
                                && dt.Rows.Count > 0
                              : _Implementation == SqlImplementation.Sqlite;
        if (firstTypeCheck)
        {

          for (int i = 0; i < dt.Rows.Count; i++)
          {
            DataRow row = dt.Rows[i];
            var arr = row.ItemArray;
            for (int j = 0; j < dt.Columns.Count; j++)
            {
              // Int64 cells are narrowed to Int32 so they fit int constructor parameters; values
              // outside int range throw OverflowException.
              if (dt.Rows[i][j] is Int64)
              {
                arr[j] = Convert.ToInt32(arr[j]);
              }
              else if (dt.Rows[i][j] == DBNull.Value || dt.Rows[i][j] is DBNull)
              {
                // DBNull becomes the column type's default: 0 for an Int32 column, null for a
                // String column.
                var type = dt.Columns[j].DataType;
                object defaultValue = type.GetTypeInfo().IsValueType ? Activator.CreateInstance(type) : null;
                arr[j] = defaultValue;
              }
            }
            vals.Add(arr);
          }
        }
        else
        {
          // Rows pass through unchanged here, DBNull cells included.
          vals.AddRange(dt.GetRows().Select(row => row.ItemArray));
        }
      }
      // The DataTable is disposed by now; the rows survive as the arrays copied out by ItemArray.
      var retVals = new List<T>();
      foreach (object[] os in vals)
      {
        T lkp = ConstructLookup(os, columnTypeNames);
        retVals.Add(lkp);
      }
      return retVals;
    }

    /// <summary>
    /// Constructs a lookup, based on the values, but attempts to
    /// normalize all the values to constructor types available
    /// on the T object if the direct construction fails.
    /// If every attempt fails it throws a nice explanation...
    /// </summary> 
    /// <param name="values">an array of objects, relevant to lookups, columns, names etc.</param> 
    /// <param name="columnTypes">used for friendly exception</param> 
    /// <returns>the constructed lookup value</returns>
    private T ConstructLookup(object[] values, string columnTypes)
    {
      T newLkpValue = null;

      // The first attempt passes the row as is. The second coerces the row in place toward
      // constructors of the same arity and retries.
      var possibleConstructors = new List<Action>
          {
            () => {
                  newLkpValue = (T)Activator.CreateInstance(typeof (T), values);
                  },
            () =>
                  {
                    var constructors = (from ConstructorInfo ci in typeof (T).GetConstructors()
                                       where ci.GetParameters().Length == values.Length
                                       select ci);

                    SynchronizeValuesToConstructor(values, constructors);

                    newLkpValue = (T)Activator.CreateInstance(typeof(T), values);
                  }
          };
      Action foundConstructor = null;
      Exception lastException = null;
      // Both attempts always run, even after the first succeeds, and newLkpValue holds the result
      // of the last one that did not throw. If both fail, the later exception becomes the inner
      // exception.
      foreach (Action action in possibleConstructors)
      {
        try
        {
          action();
          foundConstructor = action;
        }
        catch (Exception e)
        {
          lastException = e;
        }
      }
      if (foundConstructor == null)
      {
        // The message lists the column names and types, then each value quoted, with null shown as
        // empty quotes.
        var newMsg = "Expecting constructor for values: (";
        foreach (object val in values)
        {
          newMsg = newMsg + "'" + (val?.ToString()) + "', ";
        }
        newMsg = columnTypes + Environment.NewLine + newMsg.Trim(',');
        newMsg = newMsg + ")";
        throw new Exception(newMsg, lastException);
      }

      return newLkpValue;
    }

    /// <summary>
    /// Utilizes the constructors available on the LookupValue derivative
    /// to reasonably correct (coerce) any values that it can or cannot
    /// until something "compatible" happens.
    /// </summary>
    /// <param name="values">
    /// The values to fit to a given constructor.
    /// This will hold the new values.
    /// </param>
    /// <param name="constructors">
    /// The constructors we need to fit the LookupValue derivative to.
    /// </param>
    private void SynchronizeValuesToConstructor(object[] values, IEnumerable<ConstructorInfo> constructors)
    {
      // Find all the constructors we can use
      foreach (ConstructorInfo constructorInfo in constructors)
      {
        // Get the details about parameters the contructor expects.
        var parameterInfos = constructorInfo.GetParameters();
        // Values are changed in place, so a conversion made for one constructor carries into the
        // next. A break abandons the rest of the current constructor's parameters but keeps the
        // conversions already made.
        for (var i = 0; i < parameterInfos.Length; i++)
        {
          // Get the types
          var valuesType = values[i].GetType();
          var constructorParmType = parameterInfos[i].ParameterType;

          // As long as they are different, we need to go ahead and try to change
          // the values to the expected type.  This will bump into some permanent
          // comatibility issues, because we can't counter all the possible cases
          // so we are at least trying to get some constructors to match with
          // what is happening.
          if (valuesType != constructorParmType)
          {
            try
            {
              // Int/string pairs are left as they are rather than converted.
              if (TypesAreNotCompatible(constructorParmType, valuesType))
              {
                break;
              }
              // Attempt to coerce the value into the type
              values[i] = Convert.ChangeType(values[i], constructorParmType);
            }
            catch (Exception)
            {
              break; // try to catch non-coercible data...
            }
          }
        }
      }
    }

    /// <summary>
    /// Helps indicate some oddball special cases, where the conversion
    /// will not be helpful and must be skipped.  Ex: An ID is being
    /// retrieved as a string and being associated w/ the constructor
    /// for a lookup value which would be nice if it were an integer
    /// to make the lookup lines up properly without any other concern.
    /// </summary> 
    /// <param name="parmType">the parameter type expected by a constructor</param> 
    /// <param name="valueType">the type of a value being pulled from a database</param> 
    /// <returns>true if the value must not be converted to the parameter type</returns>
    private bool TypesAreNotCompatible(Type parmType, Type valueType)
    {
      // Only these two pairs are refused; every other mismatch is handed to Convert.ChangeType.
      return ((parmType == typeof(string) && valueType == typeof(int))
              || (parmType == typeof(int) && valueType == typeof(string)));
    }

    /// <summary>
    /// Raises the <see cref="Refreshed" /> event.
    /// </summary> 
    protected virtual void OnRefreshed()
    {
      // Refreshed always precedes RefreshCompleted, and both fire on every successful Refresh,
      // including the one inside each constructor.
      var handler = Refreshed;
      if (handler != null)
        handler(this, EventArgs.Empty);

      OnRefreshCompleted();
    }

    /// <summary>
    /// Raises the <see cref="RefreshCompleted" /> event.
    /// </summary> 
    protected virtual void OnRefreshCompleted()
    {
      var handler = RefreshCompleted;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }


    #endregion

    #region Private Properties

    /// <summary>
    /// The underlying values expressed via the constructor; usually not available, but, usually would
    /// only be used for hard-coded lookups which require a predictable and expected behavior
    /// across the same set each and every change e.g. ModeEffect.
    /// </summary>
    private readonly IEnumerable<T> _Values;

    /// <summary>
    /// The underlying SQL which determines how the Lookup will be refreshed e.g.:
    /// 
    ///   select Idx as ID , Organization_Name as Name , Organization_Name as Abbreviation , Organization_Name as Description 
    ///   from dbo.Organization 
    /// 
    /// would pull out all the values representing available Organization_Names and
    /// use the values to construct multiple lookup values which are all of this type.
    /// </summary>
    private string _SelectSql;
    /// <summary>
    /// An IDBConnectionProvider derived value to construct connections and call it to
    /// populate over and over. 
    /// </summary>
    private IDBConnectionProvider _ConnectionProvider;
    /// <summary>
    /// A function to be invoked when able to populate some basic things.
    /// </summary>
    private Func<DataTable> _DataTableInvoker;
    /// <summary>
    /// Where the Lookup gets its values from.
    /// </summary>
    private DataTableAcquisition _Acquisition;
    /// <summary>
    /// The SQL implementation of the underlying data source.
    /// </summary>
    private SqlImplementation _Implementation;

    /// <summary>
    /// Type of enumeration for enumerised lookups.
    /// </summary>
    private Type _EnumType;
    /// <summary>
    /// To store and refresh the LookupValue derivatives from an
    /// enumerated lookup.
    /// </summary>
    private List<T> _EnumCache;
    /// <summary>
    /// A database abstraction to hide all of the gory details of SQL expressions
    /// and database related CRUDishness.
    /// </summary>
    private GenericDAL<T> _LookupDal;
    /// <summary>
    /// The order in which to sort the members post-Refresh.  Values
    ///   ASC
    ///   DESC
    /// </summary>
    private ListSortDirection _SortOrder;
    /// <summary>
    /// A database abstraction to hide all of the gory details of SQL expressions
    /// and database related CRUDishness.
    /// </summary>
    private IDBSet _DBSet;

    #endregion
  }
}
