/*
 * Reflection helpers over types. GetIcon loads an icon named by an IconAttribute from embedded
 * resources: it resolves the attribute, asks a ResourceManager for the file name, then reads the
 * manifest stream. The two GetNestedRuntimeProperty overloads follow a dotted property path
 * through an object using the same walk. The remaining helpers test whether a type is numeric or
 * derives from a given type.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Drawing;

using DALRINOR.Common.Extensions.PCL.Properties;

namespace DALRINOR.Common.Extensions.PCL
{
	public static class TypeExtensions
	{
		public static Icon GetIcon(this Type type)
		{
			var attr = type.GetCustomAttribute<IconAttribute>();
			Icon iconResult;

			//If not on class, check interface decorations...
			if(attr == null)
			{
				var interfaces = type.GetInterfaces();
				foreach(var i in interfaces)
				{
					attr = i.GetCustomAttribute<IconAttribute>(false);
					if(attr != null)
					{
						type = i;
						break;
					}
				}
			}

			// With no attribute on the class or any of its interfaces, or with no ResourceType
			// set, there is no icon and null is returned.
			if(attr == null || attr.ResourceType == null)
			{
				return null;
			}

			var resourceManager = new ResourceManager(attr.ResourceType.FullName, attr.ResourceType.Assembly);
			// The attribute's Icon is a resource key whose string value is the file name. That
			// name is prefixed with the resource type's full name to form the manifest resource
			// name.
			var iconResName = attr.ResourceType.FullName + "." + resourceManager.GetString(attr.Icon, Resources.Culture);
			var iconResStream = attr.ResourceType.Assembly.GetManifestResourceStream(iconResName);

			if(iconResStream == null)
			{
				var exMsg = "Expected embedded resource not found. Please validate that " + iconResName + " exists and the Build Action is Embedded Resource.";
				throw new Exception(exMsg);
			}
			else
			{
				// Any name containing "png" is decoded as an image and turned into an icon through
				// its HICON. Everything else is read directly as icon data.
				if(!iconResName.Contains("png"))
				{
					iconResult = new Icon(iconResStream);
				}
				else
				{
					var img = Image.FromStream(iconResStream);
					iconResult = Icon.FromHandle(((Bitmap)img).GetHicon());
				}
			}

			return iconResult;
		}

		//Working with property chains (i.e. share bio image shows not only bio, but sharer & thumbnail names, etc...)

		public static PropertyInfo GetNestedRuntimeProperty(this Type type, string nestedPropName, object parent, out object propOwner)
		{
			PropertyInfo propInfoSaved = null;
			propOwner = parent;

			//the nestedPropName can be something like BlogEntryShare.Sharer.Thumbnail
			var nestedNames = nestedPropName.Split(new[] { '.' });

			// For "A.B.C", each pass looks up the segment on the current object's runtime type.
			// Afterwards propOwner is the value of A.B and the result is C's PropertyInfo. If any
			// segment is not found, null is returned at that point.
			foreach(var piName in nestedNames)
			{
				propOwner = parent;
				var oType = parent.GetType();
				var propInfo = oType.GetRuntimeProperty(piName);

				if(propInfo == null)
				{
					return null;
				}

				propInfoSaved = propInfo;
				parent = propInfo.GetValue(propOwner);
			}

			return propInfoSaved;
		}

		public static PropertyInfo GetNestedRuntimeProperty(this object parent, string nestedPropName, out object propOwner)
		{
			PropertyInfo propInfoSaved = null;
			propOwner = parent;

			//the nestedPropName can be something like BlogEntryShare.Sharer.Thumbnail
			var nestedNames = nestedPropName.Split(new[] { '.' });

			// This is the same walk as the overload above, starting from this object instead of
			// the parent argument.
			foreach(var piName in nestedNames)
			{
				propOwner = parent;
				var oType = parent.GetType();
				var propInfo = oType.GetRuntimeProperty(piName);

				if(propInfo == null)
				{
					return null;
				}

				propInfoSaved = propInfo;
				parent = propInfo.GetValue(propOwner);
			}

			return propInfoSaved;
		}

		//for MetaData evaluation
		public static bool IsNumeric(this Type type)
		{
			return type == typeof(int) || type == typeof(decimal) ||
				type == typeof(short) || type == typeof(double) ||
				type == typeof(long) || type == typeof(byte) ||
				type == typeof(ulong) || type == typeof(uint) ||
				type == typeof(ushort) || type == typeof(sbyte) ||
				type == typeof(float);
		}

		public static bool IsImplementationOf<T>(this Type type)
		{
			return type.IsImplementationOf(typeof(T));
		}

		public static bool IsImplementationOf(this Type type, Type check)
		{
			var result = false;
			var proceed = true;

			var currentType = type;
			var tInfo = type.GetTypeInfo();

			// Only the base-class chain is walked, not interfaces. At each level the type matches
			// either exactly or through its generic definition, e.g. List<int> matches
			// typeof(List<>).
			while(proceed)
			{
				if(check == currentType)
				{
					result = true;
					break;
				}

				if(tInfo.IsGenericType)
				{
					var genTypeDec = tInfo.GetGenericTypeDefinition();

					if(check == genTypeDec)
					{
						result = true;
						break;
					}
				}

				if(tInfo.BaseType != null)
				{
					currentType = tInfo.BaseType;
					tInfo = currentType.GetTypeInfo();
				}
				else
				{
					break;
				}
			}

			return result;
		}
	}
}
