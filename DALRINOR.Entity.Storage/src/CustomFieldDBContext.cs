/*
 * Holds the database sets for custom field metadata (columns, types, tool versions and
 * relationship types), built on a connection provider and, in the current constructor, a SQL
 * language service.
 */
#region using statements
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
#endregion

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// This database context provides for the basis for the CustomFieldExtensions
    /// </summary>
    public class CustomFieldDBContext : DBContext
    {
        public ISQLLanguageService LanguageService { get; }

        /// <summary>
        /// This constructor leaves LanguageService null, since only the other constructor assigns
        /// it.
        /// </summary>
        [System.Obsolete("Use LanguageService implementation")]
        public CustomFieldDBContext(IDBConnectionProvider connectionProvider) : base(connectionProvider) { }
        public CustomFieldDBContext(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider, languageService) {
            this.LanguageService = languageService;
        }


        private DBSet<CustomColumn> _CustomColumns;
		private DBSet<CustomType> _CustomType;

        public DBSet<CustomColumn> CustomColumns
		{
			get { return _CustomColumns; }
			set
			{
                // A null assignment is stored without setting the flag; any non-null set assigned
                // here gets UseCachedValues turned on.
                _CustomColumns = value;
                if (_CustomColumns != null)
                    _CustomColumns.UseCachedValues = true;
            }
		}

		public DBSet<CustomType> CustomType
		{
			get { return _CustomType; }
			set
			{
                // Same rule as CustomColumns: a null set is kept as is, a non-null one is switched
                // to cached values.
                _CustomType = value;
                if (_CustomType != null)
                    _CustomType.UseCachedValues = true;
            }
		}

        public DBSet<CustomToolsVersion> CustomToolVersion {get; set;}

	    public DBSet<CustomEntityRelationshipType> EntityRelationshipType { get; set; }
    }
}
