using System;
using System.Runtime.Serialization.Json;
using System.Linq.Expressions;
using DALRINOR.Common.Extensions;
using System.Data.Common;
using DALRINOR.Common;

namespace DALRINOR.Common.DB.PCL
{
  #region Public classes

  /// <summary>
  /// Abstract class meant to be inherited by actual data access members.
  /// </summary>
  public abstract class DALBase : IDAL
  {
    #region Private Fields

    private IDBConnectionProvider _ConnectionProvider;

    #endregion Private Fields

    #region Constructors

    public DALBase(IDBConnectionProvider connectionProvider)
    {
      if (connectionProvider == null)
      {
        // The provider is checked here so that a DAL can never be built without one. The static
        // transaction helpers depend on it whenever no outer transaction is supplied.
        throw new ArgumentNullException("connectionProvider", "Parameter 'connectionProvider' can not be null.");
      }
      this._ConnectionProvider = connectionProvider;
    }

    #endregion Constructors

    public IDBConnectionProvider ConnectionProvider
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return _ConnectionProvider;
      }

      [System.Diagnostics.DebuggerStepThrough]
      protected set
      {
        _ConnectionProvider = value;
      }
    }

    #region Public Static Methods

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <param name="dbAction"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    /// <returns></returns>
    public static T1 ExecuteDbTransaction<T1>(
      Func<DbTransaction,T1> dbAction,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      // ret starts at default and is set only from inside the callback. If dbAction throws, the
      // exception propagates and ret is never returned.
      T1 ret = default(T1);

      DALBase.ExecuteDbTransaction(
        (transaction) => 
          {
            ret = dbAction(transaction);
          }, connectionProvider, outerTransaction);

      return ret;
    }

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <param name="dbAction"></param>
    /// <param name="t1"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    /// <returns></returns>
    public static T2 ExecuteDbTransaction<T1, T2>(
      Func<DbTransaction, T1, T2> dbAction,
      T1 t1,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      T2 ret = default(T2);

      DALBase.ExecuteDbTransaction(
        (transaction) =>
        {
          ret = dbAction(transaction, t1);
        }, connectionProvider, outerTransaction);

      return ret;
    }

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    /// <param name="dbAction"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    /// <returns></returns>
    public static T3 ExecuteDbTransaction<T1, T2, T3>(
      Func<DbTransaction, T1, T2, T3> dbAction,
      T1 t1,
      T2 t2,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      T3 ret = default(T3);

      DALBase.ExecuteDbTransaction(
        (transaction) =>
        {
          ret = dbAction(transaction, t1, t2);
        }, connectionProvider, outerTransaction);

      return ret;
    }

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    /// <typeparam name="T4"></typeparam>
    /// <param name="dbAction"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <param name="t3"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    /// <returns></returns>
    public static T4 ExecuteDbTransaction<T1, T2, T3, T4>(
      Func<DbTransaction, T1, T2, T3,T4> dbAction,
      T1 t1,
      T2 t2,
      T3 t3,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      T4 ret = default(T4);

      DALBase.ExecuteDbTransaction(
        (transaction) =>
        {
          ret = dbAction(transaction, t1, t2, t3);
        }, connectionProvider, outerTransaction);

      return ret;
    }

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    /// <typeparam name="T4"></typeparam>
    /// <typeparam name="T5"></typeparam>
    /// <param name="dbAction"></param>
    /// <param name="t1"></param>
    /// <param name="t2"></param>
    /// <param name="t3"></param>
    /// <param name="t4"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    /// <returns></returns>
    public static T5 ExecuteDbTransaction<T1, T2, T3, T4, T5>(
      Func<DbTransaction, T1, T2, T3, T4, T5> dbAction,
      T1 t1,
      T2 t2,
      T3 t3,
      T4 t4,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      T5 ret = default(T5);

      DALBase.ExecuteDbTransaction(
        (transaction) =>
        {
          ret = dbAction(transaction, t1, t2, t3, t4);
        }, connectionProvider, outerTransaction);

      return ret;
    }

    /// <summary>
    /// Attempts to execute a db transaction.
    /// 
    /// A transaction will be created for the load,
    ///   passing in an open transaction.
    ///   
    /// If an exception occurs within the action, the 
    ///   transaction is intercepted on outerTransaction == null
    ///   for a rollback and is then passed on up.
    ///   The transaction is then disposed of if outerTransaction == null
    ///   finally.
    /// </summary>
    /// <param name="dbAction"></param>
    /// <param name="connectionProvider"></param>
    /// <param name="outerTransaction"></param>
    public static void ExecuteDbTransaction(
      Action<DbTransaction> dbAction,
      IDBConnectionProvider connectionProvider,
      DbTransaction outerTransaction = null)
    {
      // An outer transaction takes priority. In that case no connection is opened and this call
      // neither commits, rolls back nor disposes, so the caller that owns the transaction decides
      // what happens to it.
      DbTransaction transaction;
      DbConnection outerConnection = null;

      if (outerTransaction != null)
        transaction = outerTransaction;
      else
      {
        // This connection is created here and is disposed right after the transaction.
        outerConnection = connectionProvider.CreateConnection();
        outerConnection.Open();
        transaction = outerConnection.BeginTransaction();
      } 

      try
      {
        // dbAction receives the same transaction in both cases. Nested calls that pass it on as
        // outerTransaction therefore join the single unit of work.
        dbAction(transaction);
      }
      catch (Exception)
      {
        // Rollback happens only when this call started the transaction, so work belonging to an
        // enclosing caller is not undone from inside. The original exception is always rethrown
        // with its stack trace intact.
        if (outerTransaction == null)
        {
          transaction.Rollback();
          transaction.Dispose();
          outerConnection.Dispose();
        }
        throw;
      }
      // Commit is reached only when dbAction returns normally, because every exception leaves the
      // method through the rethrow above.
      if (outerTransaction == null)
      {
        transaction.Commit();
        transaction.Dispose();
        outerConnection.Dispose();
      }
    }


    public void ExecuteDbTransaction(
      Action<DbTransaction> dbAction,
      DbTransaction outerTransaction = null)
    {
      DALBase.ExecuteDbTransaction(dbAction, this.ConnectionProvider, outerTransaction);
    }

    #endregion Public Static Methods

    #region Protected Static Fields

    /// <summary>
    /// Date format string for derived DALs, in year-month-day order, for example 2024-03-05 is
    /// written as "yyyy-MM-dd".
    /// </summary>
    protected static readonly string DTMFS = "yyyy-MM-dd";

    #endregion Protected Static Fields
  }

  public static class DALExtensions
  {
    /// <summary>
    /// Gets a boolean result.
    /// </summary>
    public static bool GetBoolean(this DALUtils.DAL dal, IDBConnectionProvider connectionProvider, string query)
    {
      var res = dal.GetScalar(connectionProvider, query);

      // The scalar is parsed through its string form, so it must be an integer value. Any non-zero
      // number gives true, for example "1" and "-1" are true and "0" is false. A null result
      // throws on ToString, and non-numeric text throws FormatException.
      return int.Parse(res.ToString()) != 0;
    }
  }
  #endregion Public classes
}
