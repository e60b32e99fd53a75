/*
 * Declares one step a relationship performs while an INSERT for a host entity is built, extending
 * column and value text and parameter state passed in.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
    public interface IRelationshipCrudOps
	{
        void AppendForeignEntityInsertElements(IDatabaseEntity hostEntity, ref string insertColNames, ref string insertColValues
            , List<object> tempParms, List<string> addedCols, ref int paramCount);
    }
}
