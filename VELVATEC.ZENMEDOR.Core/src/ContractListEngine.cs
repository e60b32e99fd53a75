/*
 * Base for contract list screens: it fetches the list rows and the values for the group, type,
 * year and checked-out-by filters by running stored procedures whose names each subclass supplies.
 * A stored user ID decides whether the list query gets a @CurrentUserID parameter and whether the
 * list counts as one for check-out or undo. Each filter list starts with its "all" entry ahead of
 * the database values.
 */
using static DALRINOR.Common.DB.PCL.DALUtils;
using C1.Win.C1FlexGrid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace VELVATEC.ZENMEDOR.Core {
	public abstract class ContractListEngine {
		/// <summary>
		/// Zero means a plain list, -1 marks an admin check-out list, and any other value is the
		/// user whose check-out list is shown.
		/// </summary>
		private int _CurrentUserID;

		public static readonly string ALL_GROUPS = "All Groups";
		public static readonly string ALL_TYPES = "All Types";
		public static readonly string ALL_YEARS = "All Years";
		public static readonly string ALL_USERS = "Anyone";
		public static readonly string NO_USERS = "No one";

		protected ContractListEngine(bool adminCheckoutList, int currentUserID) {
			if (adminCheckoutList) {
				_CurrentUserID = -1;
			} else {
				_CurrentUserID = currentUserID;
			}
		}

		/// <summary>
		/// This overload builds an admin list when asked, otherwise a plain list.
		/// </summary>
		protected ContractListEngine(bool adminCheckoutList) : this(adminCheckoutList, 0) { }
		protected ContractListEngine() : this(false, 0) { }

		internal List<string> GetCheckedOutByData(bool inactiveOnly) {
			// The blank entry comes first, then "Anyone" and "No one", then one user name per row
			// returned for the given inactive flag.
			List<string> retVal = new List<string>() { " ", ALL_USERS, NO_USERS };

			using (var usersTable = Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, CheckedOutByStoredProc,
				"@Inactive", inactiveOnly)) {
				retVal.AddRange(usersTable.AsEnumerable().Select(r => r["UserName"].ToString()));
			}
			return retVal;
		}

		internal DataView GetContractListDataView() {
			var dataTable = Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, ContractListStoredProc, ContractListStoredProcParms);
			return new DataView(dataTable);
		}

		internal List<string> GetContractYearData(bool inactiveOnly) {
			List<string> retVal = new List<string>() { ALL_YEARS };

			using (var yearsTable = Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, ContractYearStoredProc,
				"@Inactive", inactiveOnly)) {
				retVal.AddRange(yearsTable.AsEnumerable().Select(r => r["ContractYear"].ToString()));
			}
			return retVal;
		}

		internal List<string> GetGroupData(bool inactiveOnly) {
			List<string> retVal = new List<string>() { ALL_GROUPS };

			using (var groupsTable = Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, GroupStoredProc,
				"@Inactive", inactiveOnly)) {
				retVal.AddRange(groupsTable.AsEnumerable().Select(r => r["Grp"].ToString()));
			}
			return retVal;
		}

		internal List<string> GetProjectTypeData(bool inactiveOnly) {
			List<string> retVal = new List<string>() { ALL_TYPES };

			using (var typesTable = Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, ProjectTypeStoredProc,
				"@Inactive", inactiveOnly)) {
				retVal.AddRange(typesTable.AsEnumerable().Select(r => r["ProjectType"].ToString()));
			}
			return retVal;
		}

		protected abstract string ContractListStoredProc { get; }
		private object[] ContractListStoredProcParms {
			get {
				if (_CurrentUserID == 0) {
					return null;
				}
				return new List<Object>() { "@CurrentUserID", _CurrentUserID }.ToArray();
			}
		}

		protected bool IsForCheckOutOrUndo {
			// True for both the admin case (-1) and a specific user, false only for the plain
			// list.
			get { return _CurrentUserID != 0; }
		}

		protected abstract string CheckedOutByStoredProc { get; }
		protected abstract string ContractYearStoredProc { get; }
		protected abstract string GroupStoredProc { get; }
		protected abstract string ProjectTypeStoredProc { get; }

		public virtual bool ShowExpandedTreeview {
			get { return false; }
		}
		/// <summary>
		/// Does nothing here; subclasses can override it to hide or show columns on the grid.
		/// </summary>
		public virtual void ShowHideGridColumns(C1FlexGrid gridControl) {

		}
	}
}
