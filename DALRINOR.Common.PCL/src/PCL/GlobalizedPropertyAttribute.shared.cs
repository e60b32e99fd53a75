/*
 * Placed on a property to override where GlobalizedPropertyDescriptor looks up its resources. Name
 * is the key for the display name, Description is the key for both description and category, and
 * Table is the resource base name. An empty string in any of them means the descriptor's default
 * is used.
 */
using System;

namespace DALRINOR.Common.PCL
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public class GlobalizedPropertyAttribute : Attribute
  {
    private String _ResourceName = String.Empty;
    private String _ResourceDescription = String.Empty;
    private String _ResourceTable = String.Empty;

    public GlobalizedPropertyAttribute(String name)
    {
      _ResourceName = name;
    }

    public String Description
    {
      get
      {
        return _ResourceDescription;
      }
      set
      {
        _ResourceDescription = value;
      }
    }

    public String Name
    {
      get
      {
        return _ResourceName;
      }
      set
      {
        _ResourceName = value;
      }
    }

    public String Table
    {
      get
      {
        return _ResourceTable;
      }
      set
      {
        _ResourceTable = value;
      }
    }
  }
}
