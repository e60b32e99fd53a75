/*
 * Reads filter field definitions from the zlkBL_FilterFields table and exposes each one as a
 * read-only FilterField whose list of values is loaded lazily. GetFilterFields runs one query and
 * builds each object through LoadFromDataRow and the private constructor. GetLookupData builds the
 * value table on its first call and caches it. The table comes from a "range:" spec, from a
 * one-row placeholder when the source ends in "...", or from running the source as SQL. Dispose
 * frees that cached table, and equality and hashing use only the ID.
 */
namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Diagnostics;
  using System.Linq;

  using DAL = DALRINOR.Common.DB.PCL.DALUtils;
  using DALRINOR.Common.Extensions.PCL;


  [Serializable()]
  public class FilterField : IDisposable, IEquatable<FilterField>
  {
    private        bool                     _AllowMultipleValues;
    private        string                   _Description;
    private        FilterFieldFormat        _Format;
    private        short                    _ID;
    private        bool                     _LimitToList;
    private        DataTable                _LookupData;
    private        string                   _LookupSource;
    private        string                   _Name;
    private        List<string>             _Operators;
    private        FilterFieldType          _Type;

    /// <summary>
    /// Rows come back sorted by FieldDescription, and an empty table gives an empty list. Each call
    /// creates new instances, so a lookup table cached on one instance is not shared with fields
    /// from a later call.
    /// </summary>
    public static List<FilterField> GetFilterFields()
    {
      var filterFields = new List<FilterField>();

      const string query = @"SELECT ID, FieldName, FieldDescription, FieldType, FieldFormat, LimitToList, AllowMultValues, Operators, RecordSource
			  			               FROM dbo.zlkBL_FilterFields
			  			               ORDER BY FieldDescription";

      using (var filterTable = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, query))
      {
        foreach (DataRow filterFieldRow in filterTable.Rows)
        {
          var filterField = LoadFromDataRow(filterFieldRow);
          filterFields.Add(filterField);
        }
      }

      return filterFields;
    }

    private static FilterField LoadFromDataRow(DataRow row)
    {
      // The direct casts expect ID as short, FieldType and FieldFormat as byte, and the flags as
      // bool. A NULL or a different column type in any of these throws InvalidCastException. A
      // NULL Operators value becomes an empty string through DBNull.ToString, which gives an empty
      // operator list.
      var filterField = new FilterField((short)row["ID"],
                                        row["FieldName"].ToString(),
                                        row["FieldDescription"].ToString(),
                                        (FilterFieldType)(byte)row["FieldType"],
                                        (FilterFieldFormat)(byte)row["FieldFormat"],
                                        (bool)row["LimitToList"],
                                        (bool)row["AllowMultValues"],
                                        row["Operators"].ToString(),
                                        row["RecordSource"].ToSafeString());

      return filterField;
    }

    public bool AllowMultipleValues 
    {
      get { return _AllowMultipleValues; }
    }

    public string Description
    {
      get { return _Description; }
    }

    public FilterFieldFormat Format
    {
      get { return _Format; }
    }

    public short ID
    {
      get { return _ID; }
    }

    public bool LimitToList
    {
      get { return _LimitToList; }
    }

    public string Name
    {
      get { return _Name; }
    }

    public List<string> Operators
    {
      get { return _Operators; }
    }

    /// <summary>
    /// A lookup source ending in "..." tells GetLookupData to return the source text itself instead
    /// of running it as a query.
    /// </summary>
    public bool RequiresDialog
    {
      get {return _LookupSource.EndsWith("...");}
    }

    public FilterFieldType Type
    {
      get { return _Type; }
    }

    private FilterField(short id, string name, string description, FilterFieldType type, FilterFieldFormat format, bool limitToList, bool allowMultipleValues, string operators, string lookupSource)
    {
      _ID = id;
      _Name = name;
      _Description = description;
      _Type = type;
      _Format = format;
      _LimitToList = limitToList;
      _AllowMultipleValues = allowMultipleValues;
      // The operators are stored as comma-separated text and keep their order. Empty entries are
      // dropped but spaces are not trimmed, so "=,<>,," gives ["=", "<>"] and "=, <>" gives ["=",
      // " <>"].
      _Operators = operators.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();
      _LookupSource = lookupSource;
    }

    public DataTable GetLookupData()
    {
      // The value table is cached after the first successful build, so later calls return the same
      // instance. When the source is null or empty the method returns null.
      if (_LookupData == null && !_LookupSource.IsNullOrEmpty())
      {
        try
        {
          if (_LookupSource.StartsWith("range:", StringComparison.OrdinalIgnoreCase))
          {
            // The six characters of "range:" are removed and the rest is read as min,max,step. For
            // "range:1,10,3" the rows are 1, 4, 7 and 10. The do-while always adds the first
            // value, so "range:5,1,1" still gives one row, 5. Fewer than three parts, or text that
            // is not a number, throws, and the catch below wraps that error.
            var rangeParts = _LookupSource.Remove(0, 6).Split(new[] {','});
            int min = int.Parse(rangeParts[0]);
            int max = int.Parse(rangeParts[1]);
            int step = int.Parse(rangeParts[2]);

            _LookupData = new DataTable();
            _LookupData.Columns.Add("Val", typeof(int));
            do
            {
              var row = _LookupData.NewRow();
              row["Val"] = min;
              _LookupData.Rows.Add(row);
              min += step;
            } while (min <= max);
          }
          else if (RequiresDialog)
          {
            // This builds a one-row string table whose only value is the raw source text, ending
            // in "...".
            _LookupData = new DataTable();
            _LookupData.Columns.Add("Val", typeof(string));
            var row = _LookupData.NewRow();
            row["Val"] = _LookupSource;
            _LookupData.Rows.Add(row);
          }
          else
          {
            // Any other source is treated as a SQL query and run as it stands.
            _LookupData = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, _LookupSource);

            // For date-format fields only, each non-empty value in a DateTime column is reduced to
            // its date, so a value with a 14:30 time becomes the same day at 00:00.
            if (Format == FilterFieldFormat.Date)
            {
              var dateColumns = from DataColumn c in _LookupData.Columns where c.DataType == typeof(DateTime) select c;
              foreach (var column in dateColumns)
              {
                foreach (DataRow rowValue in _LookupData.Rows)
                {
                  var strValue = rowValue[column].ToSafeString();
                  DateTime dtValue;
                  if (!strValue.IsNullOrEmpty() && DateTime.TryParse(strValue, out dtValue))
                  {
                    // Just keep the date portion here - strip off the time
                    rowValue[column] = dtValue.Date;
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          // Every failure, including range parsing and query errors, is rethrown as a
          // CoreException that carries the source text and keeps the original exception as its
          // inner exception.
          throw new CoreException("Exception retrieving the lookup data for the filter field." + Environment.NewLine +
            "Lookup source=" + _LookupSource,
            ex);
        }
      }

      return _LookupData;
    }

    #region IDisposable

    /// <summary>
    /// The event fields are marked NonSerialized, so subscribers are not serialized with the
    /// object.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler Disposed;
    [field: NonSerialized]
    public event EventHandler Disposing;

    /// <summary>
    /// The dispose state is not serialized, so a deserialized copy starts as not disposed with a
    /// null lock.
    /// </summary>
    [NonSerialized()]
    private bool _Disposed = false;
    [NonSerialized()]
    private bool _IsDisposing = false;

    [NonSerialized()]
    protected object _DisposeLock;

    [System.ComponentModel.Browsable(false)]
    public bool IsDisposed
    {
      get { return _Disposed; }
    }

    [System.ComponentModel.Browsable(false)]
    public bool IsDisposing
    {
      [DebuggerStepThrough()]
      get { return _IsDisposing; }
      [DebuggerStepThrough()]
      protected set { _IsDisposing = value; }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
      this.Dispose();
    }

    /// <summary>
    /// Only the disposing == true path does any work. CompareExchange installs the lock object
    /// once, so concurrent callers all lock on the same instance.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_Disposed.Equals(true))
        {
          return;
        }
        // check for another thread disposing at the same time.
        System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
        lock (_DisposeLock)
        {
          _IsDisposing = true;

          // Disposing is raised before the table is freed, so handlers can still reach the lookup
          // data. Disposed is raised only after _Disposed is set.
          OnDisposing();

          try
          {
            if (_LookupData != null)
            {
              _LookupData.Dispose();
              _LookupData = null;
            }
          }
          catch (Exception ex)
          {
            // An exception from DataTable.Dispose is written to Trace under the class name and is
            // not rethrown, so _Disposed is still set and Disposed is still raised.
            Trace.WriteLine(string.Format("Swallowed exception ({1}) disposing of _LookupData: {0}", ex.ToHumanReadableString(), ex.GetType().Name), typeof(FilterField).Name);
          }

          _Disposed = true;
          _IsDisposing = false;

          OnDisposed();
        }
      }
    }


    /// <summary>
    /// This flag limits the Disposing event to at most one raise per instance.
    /// </summary>
    [NonSerialized()]
    private bool _OnDisposingRaised = false;

    protected virtual void OnDisposed()
    {
      var handler = this.Disposed;
      if (handler != null)
      {
        handler(this, System.EventArgs.Empty);
      }
    }

    protected virtual void OnDisposing()
    {
      if (_OnDisposingRaised == true)
      {
        return;
      }
      var handler = this.Disposing;
      if (handler != null)
      {
        handler(this, System.EventArgs.Empty);
      }
      _OnDisposingRaised = true;
    }

    #endregion


    public override bool Equals(object obj)
    {
      return Equals(obj as FilterField);
    }

    /// <summary>
    /// Equality needs the same runtime type and the same ID only. Two fields with the same ID but
    /// different names or lookup sources are equal, which matches GetHashCode hashing only _ID.
    /// </summary>
    public bool Equals(FilterField other)
    {
      return other != null && GetType() == other.GetType() && ID == other.ID;
    }

    /// <summary>
    /// The left operand is checked for null first, so null == null is true and null == field is
    /// false without a NullReferenceException.
    /// </summary>
    public static bool operator ==(FilterField lhs, FilterField rhs)
    {
      if (ReferenceEquals(lhs, null))
        return ReferenceEquals(rhs, null);

      return lhs.Equals(rhs);
    }

    public static bool operator !=(FilterField lhs, FilterField rhs)
    {
      return !(lhs == rhs);
    }

    public override int GetHashCode()
    {
      return _ID.GetHashCode();
    }

    public override string ToString()
    {
      // For example, ID 7 with description "Letting Date" and name "LetDate" gives "7: Letting
      // Date - [LetDate]".
      return string.Format("{0}: {1} - [{2}]", _ID, _Description, _Name);
    }
  }
}
