/*
 * Describes a junction table that links a host entity to related entities through a primary column
 * and a foreign column. Its methods build SQL scripts whose table name comes from the language
 * service's TableKey. The args array alternates a parameter name with its value, for example
 * "@PrimaryID", 7. BuildClearAndInsertForOneToMany replaces every link for a host. The single-item
 * methods add or delete one link row, and AddLink and RemoveLink also run that script at once
 * through a connection provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
	public class JunctionTableDefinition
	{
		private readonly ISQLLanguageService _LanguageService;

		/// <summary>
		/// This constructor leaves EntityDescriptor null and IsDefaultJunctionTable false.
		/// </summary>
		[Obsolete]
		public JunctionTableDefinition(TableAttribute table, ColumnAttribute hostColumn,
			ColumnAttribute foreignColumn,
			bool isSelfReference, ISQLLanguageService languageService)
		{
			_LanguageService = languageService;
			Table = table;
			PrimaryColumn = hostColumn;
			ForeignColumn = foreignColumn;
			IsSelfReference = isSelfReference;
		}

		public IEntityDBInitializer EntityDescriptor { get; }

		public JunctionTableDefinition(IEntityDBInitializer initializer,
			ColumnAttribute hostColumn, ColumnAttribute foreignColumn,
			bool isSelfReference, ISQLLanguageService languageService, bool isDefaultJunctionTable)
		{
			_LanguageService = languageService;
			EntityDescriptor = initializer;
			Table = initializer.Table;
			PrimaryColumn = hostColumn;
			ForeignColumn = foreignColumn;
			IsSelfReference = isSelfReference;
			IsDefaultJunctionTable = isDefaultJunctionTable;
		}

		public TableAttribute Table { get; }
		public ColumnAttribute PrimaryColumn { get; }
		public ColumnAttribute ForeignColumn { get; }
		public bool IsSelfReference { get; }

		public bool IsDefaultJunctionTable { get; }

		public string TableKey()
		{
			return _LanguageService.TableKey(Table);
		}

		public void BuildClearAndInsertForOneToMany(IEntityModel item, IEntityDBInitializer initializer,
			IRelationshipResolver relationship,
			out string script, out object[] args)
		{
			var tableKey = TableKey();
			var delimiter = _LanguageService.StatementDelimiter;
			var items = (IEnumerable) relationship.GetRelationshipValue(item);

			var moreScript = "";
			List<object> tempParms = new List<object>();

			// The DELETE comes before the INSERTs, so links that were removed from the
			// relationship do not survive the rewrite.
			moreScript += "DELETE FROM " + tableKey + " WHERE [" + PrimaryColumn.Name + "]=@PrimaryID" + delimiter +
				Environment.NewLine;
			tempParms.Add("@PrimaryID");
			tempParms.Add(item.ID);

			int paramCount = 0;
			// Each related item must implement IDatabaseEntity and IEntityModel, or a cast throws
			// InvalidCastException. paramCount is the item's index and keeps parameter names
			// unique within the script.
			foreach (IDatabaseEntity sitem in items)
			{
				// A default junction table holds only the two ID columns. Otherwise every mapped
				// column of EntityDescriptor is written.
				if (IsDefaultJunctionTable)
				{
					moreScript +=
						string.Format("INSERT INTO {0} ({1}, {2}) VALUES(@PrimaryID, @Model{3}){4}", tableKey,
							PrimaryColumn.Name,
							ForeignColumn.Name, paramCount, delimiter) + Environment.NewLine;
					tempParms.Add(string.Format("@Model{0}", paramCount));
					tempParms.Add(((IEntityModel) sitem).ID);
				}
				else
				{
					string insertColNames;
					string insertColValues;
					var subTempParms = new List<object>();
					BuildMultiInsertStatement(sitem, EntityDescriptor, paramCount, subTempParms, out insertColNames,
						out insertColValues);

					moreScript += "INSERT INTO " + tableKey + " (" + insertColNames + ") VALUES(" + insertColValues +
						")" + delimiter +
						Environment.NewLine;
					tempParms.AddRange(subTempParms);
				}

				paramCount++;
			}

			// With no related items the script holds only the DELETE, so old links are still
			// removed, and args holds @PrimaryID.
			if (paramCount != 0)
			{
				script = moreScript;
				args = tempParms.ToArray();
			}
			else
			{
				script = moreScript;
				args = tempParms.ToArray();
			}
		}

		private void BuildMultiInsertStatement(IDatabaseEntity model, IEntityDBInitializer initializer,
			int paramCount, List<object> tempParms,
			out string insertColNames, out string insertColValues)
		{
			var colNames = new List<string>();
			insertColNames = PrimaryColumn.Name + ", " + ForeignColumn.Name + ", ";

			var foreignEntityIDName = ForeignColumn.Name + paramCount.ToString();
			insertColValues = "@PrimaryID" + ", " + "@" + foreignEntityIDName + ", ";

			tempParms.Add("@" + foreignEntityIDName);
			tempParms.Add(((IEntityModel) model).ID);

			colNames.Add(PrimaryColumn.Name);
			colNames.Add(ForeignColumn.Name);

			foreach (var columnPair in initializer.ColumnAttributes)
			{
				var columnAttribute = columnPair.Value;
				// colNames holds the names already written, so the two ID columns and any repeated
				// mapping are not inserted twice.
				if (!colNames.Contains(columnAttribute.Name))
				{
					var pi = columnPair.Key;
					var data = pi.GetValue(model);

					var parmName = string.Format("{0}{1}", columnAttribute.Name, paramCount);
					colNames.Add(columnAttribute.Name);
					insertColNames += columnAttribute.Name + ", ";
					insertColValues += "@" + parmName + ", ";
					tempParms.Add("@" + parmName);
					tempParms.Add(data);
				}
			}

			foreach (var rr in initializer.RelationshipResolvers.Where((f) => f.RelData.HasForeignColumnsInHostTable))
			{
				rr.AppendForeignEntityInsertElements(model, ref insertColNames, ref insertColValues, tempParms, colNames,
					ref paramCount);
			}

			// This strips the trailing separator that each append leaves behind, for example "A,
			// B, " becomes "A, B".
			insertColNames = insertColNames.Trim(',', ' ');
			insertColValues = insertColValues.Trim(',', ' ');
		}

		/// <summary>
		/// Removes every link row for the item. Unlike the one-to-many script, this DELETE has no
		/// statement delimiter.
		/// </summary>
		public void CreateDeleteForEntity(IEntityModel item, IEntityDBInitializer initializer,
			IRelationshipResolver relationship,
			out string script, out object[] args)
		{
			var tableKey = TableKey();

			var moreScript = "";
			List<object> tempParms = new List<object>();

			moreScript += "DELETE FROM " + tableKey + " WHERE [" + PrimaryColumn.Name + "]=@PrimaryID" +
				Environment.NewLine;
			tempParms.Add("@PrimaryID");
			tempParms.Add(item.ID);

			args = tempParms.ToArray();
			script = moreScript;
		}

		/// <summary>
		/// Deletes only the one row that matches both the parent ID and the child ID, so the
		/// parent's other links stay in place.
		/// </summary>
		public void CreateDeleteForSingleItem(IEntityModel parentItem, IEntityModel childItem,
			SqlImplementation implementation,
			out string script, out object[] args)
		{
			string moreScript = "";
			List<object> tempParms = new List<object>();

			var tableKey = TableKey();

			moreScript += "DELETE FROM " + tableKey + " WHERE [" +
				PrimaryColumn.Name + "]=@PrimaryID AND [" +
				ForeignColumn.Name + "]=@ItemID" + Environment.NewLine;
			tempParms.Add("@PrimaryID");
			tempParms.Add(parentItem.ID);

			tempParms.Add("@ItemID");
			tempParms.Add(childItem.ID);

			args = tempParms.ToArray();
			script = moreScript;
		}

		public void CreateInsertForSingleItem(IEntityModel item, IEntityModel childEntity,
			SqlImplementation implementation,
			out string script, out object[] args)
		{
			string moreScript = "";
			var tempParms = new List<object>();

			var tableKey = TableKey();

			tempParms.Add("@PrimaryID");
			tempParms.Add(item.ID);
			tempParms.Add("@ChildID");
			tempParms.Add(childEntity.ID);
			moreScript += "INSERT INTO " + tableKey + " (" + PrimaryColumn.Name + ", " + ForeignColumn.Name +
				") VALUES(@PrimaryID, @ChildID)" + Environment.NewLine;

			script = moreScript;
			args = tempParms.ToArray();
		}

		/// <summary>
		/// Builds the single-row DELETE and executes it at once through the given provider.
		/// </summary>
		public void RemoveLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider)
		{
			string script;
			object[] args;
			CreateDeleteForSingleItem(entity, childEntity, dbSetConnectionProvider.Implementation, out script, out args);

			DALUtils.Inline.ExecuteNonQuery(dbSetConnectionProvider, script, args);
		}

		/// <summary>
		/// Builds the single-row INSERT and executes it at once through the given provider.
		/// </summary>
		public void AddLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider)
		{
			string script;
			object[] args;
			CreateInsertForSingleItem(entity, childEntity, dbSetConnectionProvider.Implementation, out script, out args);

			DALUtils.Inline.ExecuteNonQuery(dbSetConnectionProvider, script, args);
		}
	}
}
