namespace DALRINOR.Common.DB.PCL.CustomFields
{
    /// <summary>
    /// A value of a custom lookup field, as ICustomFieldTableInstance.CreateLookupValue returns it.
    /// </summary>
    public interface ICustomLookupValue : ILookupValue
    {
    }
}
