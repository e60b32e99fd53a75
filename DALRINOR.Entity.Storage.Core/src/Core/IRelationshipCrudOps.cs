/*
 * Lets a relationship add its own columns and values to an insert that is being built, using ref
 * strings, two lists and a parameter counter.
 */
using DALRINOR.Entity.Core;
using DALRINOR.Common.DB.PCL;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IRelationshipCrudOps
    {
        void AppendForeignEntityInsertElements(
            IDatabaseEntity hostEntity, 
            ref string insertColNames, 
            ref string insertColValues, 
            List<object> tempParms, 
            List<string> addedCols, 
            ref int paramCount);
    }
}
