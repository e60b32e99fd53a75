using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Common.DB.PCL
{
  #region Public classes

  /// <summary>
  /// This exception is thrown when a data access layer call manager encounters an error during initialization.
  /// </summary>
  public class DALInitializationException : Exception
  {
    /// <summary>
    /// Creates a new DALInitializationException.
    /// </summary>
    public DALInitializationException() { }

    /// <summary>
    /// Creates a new DALInitializationException with the informed message and type.
    /// </summary>
    /// <param name="message">The message to embed in the exception.</param>
    /// <param name="t">The type triggering the exception.</param>
    public DALInitializationException(string message, Type t) : base(MakeMessage(message, t)) { }

    /// <summary>
    /// Creates a new DALInitializationException with the informed message, type, and inner exception.
    /// </summary>
    /// <param name="message">The message to embed in the exception.</param>
    /// <param name="t">The type triggering the exception.</param>
    /// <param name="innerException">The exception that this exception is wrapping.</param>
    public DALInitializationException(string message, Type t, Exception innerException) : base(MakeMessage(message, t), innerException) { }

    /// <summary>
    /// Creates a new DALInitializationException with the informed type and inner exception.
    /// </summary>
    /// <param name="t">The type triggering the exception.</param>
    /// <param name="innerException">The exception that this exception is wrapping.</param>
    public DALInitializationException(Type t, Exception innerException) : base(MakeMessage("", t), innerException) { }

    /// <summary>
    /// Builds the text for every constructor that takes a type. The full type name comes first and
    /// the caller's message follows after a blank line, so the type can always be found on the
    /// first line. t must be non-null, or FullName throws while the exception is still being built.
    /// </summary>
    private static string MakeMessage(string message, Type t)
    {
      // An empty message, as the (Type, Exception) constructor passes, still yields the header
      // line followed by two line breaks, for example "DAL initialization failed for Ns.Foo." plus
      // two newlines.
      return "DAL initialization failed for "
        + t.FullName + "."
        + Environment.NewLine
        + Environment.NewLine
        + message;
    }
  }

  /// <summary>
  /// A donor class used for the purposes of actually performing
  /// a CRUD operation in the database.
  /// </summary>
  public class CrudMechanic
  {
    /// <summary>
    /// Column values queued for an insert, keyed by column attribute. Adding the same attribute
    /// twice throws, so each column can appear only once per operation.
    /// </summary>
    public Dictionary<ColumnAttribute, Object> CreateColumns = new Dictionary<ColumnAttribute, object>();

    /// <summary>
    /// Column values queued for an update. Like CreateColumns, each column attribute can appear
    /// only once per operation.
    /// </summary>
    public Dictionary<ColumnAttribute, Object> UpdateColumns = new Dictionary<ColumnAttribute, object>();

    /// <summary>
    /// Called to get a query string.
    /// </summary>
    public Func<IEntityDBInitializer, ISQLLanguageService, string, string, string> QueryCustomization { get; set; }

    /// <summary>
    /// Called to get an update string.
    /// </summary>
    public Func<string, List<Object>, string> UpdateCustomization { get; set; }

    /// <summary>
    /// Constructs a CrudMechanic from the op (Create/Read/Update/Delete), 
    /// and one part of a query term (ie the WHERE { [this] AND something AND something }).
    /// </summary>
    /// <param name="op"></param>
    /// <param name="term"></param>
    public CrudMechanic(CrudOp op, QueryTerm term)
    {
      // Op and Term are fixed at construction and have no setters. Changing the operation or term
      // means building a new CrudMechanic.
      Op = op;
      Term = term;
    }

    /// <summary>
    /// The operation that will be executed.
    /// </summary>
    public CrudOp Op { get; }

    /// <summary>
    /// The term that will be embedded into the query.
    /// </summary>
    public QueryTerm Term { get; }
  }

  /// <summary>
  /// Used to figure out what kind of updates we need to do during
  /// dbContext.SaveChanges.
  /// </summary>
  public class DBContextUpdate
  {
    /// <summary>
    /// Both properties are get-only and are set only by the constructors, so an update entry cannot
    /// change after it is created.
    /// </summary>
    public DBContextUpdateAttribute UpdateAttribute { get; }

    public IEntityDBInitializer Initer { get; }

    /// <summary>
    /// Used to set/save relational PropertyInfos after populating.
    /// </summary>
    public PropertyInfo PropInfo { get; }

    /// <summary>
    /// Used to create a DBContextUpdate for an entity which has
    /// no relational children.
    /// 
    /// Note: used to construct the initial update stack for dbContext ie
    /// the top level of a dbContext.SaveChanges call.
    /// 
    /// ie this call is not suitable for creating updates for relational
    /// property infos... You need to pass in a PropertyInfo as a third argument.
    /// </summary>
    /// <param name="updateAttribute"></param>
    /// <param name="initer"></param>
    public DBContextUpdate(DBContextUpdateAttribute updateAttribute, IEntityDBInitializer initer)
    {
      UpdateAttribute = updateAttribute;
      Initer = initer;
    }

    /// <summary>
    /// Used to create a DBContextUpdate for an entity which 
    /// contains a single foreign key relationship.
    /// </summary>
    /// <param name="updateAttribute"></param>
    /// <param name="initer"></param>
    /// <param name="propInfo"></param>
    public DBContextUpdate(DBContextUpdateAttribute updateAttribute, IEntityDBInitializer initer, PropertyInfo propInfo)
    {
      // PropInfo stays null when the two-argument constructor is used. Code that reads PropInfo
      // has to treat null as the top-level case that has no relational property.
      UpdateAttribute = updateAttribute;
      Initer = initer;
      PropInfo = propInfo;
    }
  }

  #endregion Public classes
}
