using System;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

#region Runtime license classes

/// <summary>
/// A license object reporting NoLicense with no key. The permanent flag is stored but none of the
/// members read it.
/// </summary>
internal sealed class UnlicensedProduct<T0> : LicenseBase<T0> where T0 : ProductIdentity, new()
{
    private T0 _product;
    private bool _permanent;

    public UnlicensedProduct(T0 product, bool permanent = false)
    {
        _product = product;
        _permanent = permanent;
    }

    public T0 Product
    {
        get { return _product; }
    }

    public LicenseStatus Status
    {
        get { return LicenseStatus.NoLicense; }
    }

    public string StatusMessage
    {
        get { return "No License"; }
    }

    public bool IsTrial
    {
        get { return false; }
    }

    public string LicenseKey
    {
        get { return null; }
    }

    public string LicenseText2
    {
        get { return null; }
    }

    public string LicenseText3
    {
        get { return null; }
    }

    public string LicenseText4
    {
        get { return null; }
    }

    public string LicenseText5
    {
        get { return null; }
    }

    public bool IsRevoked
    {
        get { return false; }
    }

    /// <summary>
    /// The setter ignores the value, so this license always reports itself as acknowledged.
    /// </summary>
    public bool IsAcknowledged
    {
        get { return true; }
        set { }
    }

    public bool IsDemo
    {
        get { return false; }
    }

    public DateTime BaseDate
    {
        get { return DateTime.MinValue; }
    }

    public int GetRemainingDays()
    {
        return 0;
    }

    public void GetStatus(out LicenseStatus status, out string message)
    {
        status = Status;
        message = StatusMessage;
    }
}

/// <summary>
/// A trial license with fixed values. GetRemainingDays always returns 30, whatever the date.
/// </summary>
internal sealed class TrialLicense<T0> : LicenseBase<T0> where T0 : ProductIdentity, new()
{
    private T0 _product;
    private bool _permanent;

    public TrialLicense(T0 product)
    {
        _product = product;
    }

    public T0 Product
    {
        get { return _product; }
    }

    public LicenseStatus Status
    {
        get { return LicenseStatus.Trial; }
    }

    public string StatusMessage
    {
        get { return "Trial License, Activated (30 days left)"; }
    }

    public bool IsTrial
    {
        get { return true; }
    }

    public string LicenseKey
    {
        get { return null; }
    }

    public string LicenseText2
    {
        get { return null; }
    }

    public string LicenseText3
    {
        get { return null; }
    }

    public string LicenseText4
    {
        get { return null; }
    }

    public string LicenseText5
    {
        get { return null; }
    }

    public bool IsRevoked
    {
        get { return false; }
    }

    public bool IsAcknowledged
    {
        get { return true; }
        set { }
    }

    public bool IsDemo
    {
        get { return false; }
    }

    public DateTime BaseDate
    {
        get { return DateTime.MinValue; }
    }

    public int GetRemainingDays()
    {
        return 30;
    }

    public void GetStatus(out LicenseStatus status, out string message)
    {
        status = Status;
        message = StatusMessage;
    }
}

/// <summary>
/// Wraps an earlier license and reports it as expired. The key, texts, dates and remaining days all
/// come from the wrapped license; only Status, StatusMessage, IsTrial and IsDemo are replaced.
/// </summary>
internal sealed class ExpiredLicense<T0> : LicenseBase<T0> where T0 : ProductIdentity, new()
{
    private LicenseBase<T0> _oldLicense;

    public ExpiredLicense(LicenseBase<T0> oldLicense)
    {
        _oldLicense = oldLicense;
    }

    public T0 Product
    {
        get { return _oldLicense.Product; }
    }

    public LicenseStatus Status
    {
        get { return LicenseStatus.ExpiredLicense; }
    }

    public string StatusMessage
    {
        get { return "Product License, Expired"; }
    }

    public bool IsTrial
    {
        get { return false; }
    }

    public string LicenseKey
    {
        get { return _oldLicense.LicenseKey; }
    }

    public string LicenseText2
    {
        get { return _oldLicense.LicenseText2; }
    }

    public string LicenseText3
    {
        get { return _oldLicense.LicenseText3; }
    }

    public string LicenseText4
    {
        get { return _oldLicense.LicenseText4; }
    }

    public string LicenseText5
    {
        get { return _oldLicense.LicenseText5; }
    }

    public bool IsRevoked
    {
        get { return _oldLicense.IsRevoked; }
    }

    public bool IsAcknowledged
    {
        get { return _oldLicense.IsAcknowledged; }
        set { _oldLicense.IsAcknowledged = value; }
    }

    public bool IsDemo
    {
        get { return false; }
    }

    public DateTime BaseDate
    {
        get { return _oldLicense.BaseDate; }
    }

    public int GetRemainingDays()
    {
        return _oldLicense.GetRemainingDays();
    }

    public void GetStatus(out LicenseStatus status, out string message)
    {
        // The wrapped license is still asked for its status, but both of its outputs are then
        // overwritten.
        _oldLicense.GetStatus(out status, out message);
        status = Status;
        message = StatusMessage;
    }
}
#endregion

internal static class LicenseManager
{
    /// <summary>
    /// A list of product codes separated by commas or semicolons. It must be set before licenses
    /// are looked up, because both IsValidLicense and GetLicenseMembers split it without checking
    /// for null.
    /// </summary>
    private static string _productCodes;

    internal static string ProductCodes
    {
        get { return _productCodes; }
        set { _productCodes = value; }
    }

    /// <summary>
    /// A license counts as valid only if its status is Licensed or Trial, its key is not empty, and
    /// at least one of its product codes appears in ProductCodes.
    /// </summary>
    private static bool IsValidLicense(LicenseBase<DefaultProduct> licenseData, out LicenseStatus state)
    {
        bool flag = false;
        state = licenseData.Status;
        string licenseKey = licenseData.LicenseKey;
        if (state == LicenseStatus.Licensed || state == LicenseStatus.Trial)
        {
            if (!string.IsNullOrEmpty(licenseKey))
            {
                // The configured codes are upper-cased but the product's own codes are not, so the
                // product codes must already be written in upper case. A trailing separator such
                // as "S6;" adds an empty entry, which does not match.
                if (!ProductCodes.ToUpperInvariant().Split(",;".ToCharArray()).Any(p => licenseData.Product.ProductCodes.Split(',').Contains(p)))
                {
                    return false;
                }
                // Either a trial flag or the word "Trial" anywhere in the key, in any case, is
                // enough. No version check is done in that case.
                if (licenseData.IsTrial || licenseKey.IndexOf("Trial", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    flag = true;
                }
                else if (licenseKey.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                {
                    int major = 0, minor = 0;
                    // A key starting with "v" must be at least 7 characters long, or Substring
                    // throws. Characters 1 to 4 give the major number and character 6 gives the
                    // minor number. If either fails to parse, the key stays invalid.
                    if (int.TryParse(licenseKey.Substring(1, 4), out major) && int.TryParse(licenseKey.Substring(6, 1), out minor))
                    {
                        // For example, major 2023 and minor 3 give (2024 * 10) + 3 = 20243. The
                        // assembly build number must not be greater than that.
                        flag = licenseData.Product.Version.Build <= (((major + 1) * 10) + minor);
                    }
                }
            }
        }
        return flag;
    }

    internal static void Initialize(string codes = null)
    {
    }

    internal static LicenseBase<DefaultProduct> CreateUnlicensed(DefaultProduct product, bool isDesignTime)
    {
        return new UnlicensedProduct<DefaultProduct>(product, isDesignTime);
    }

    internal static LicenseBase<DefaultProduct> CreateTrial(DefaultProduct product)
    {
        return new TrialLicense<DefaultProduct>(product);
    }

    /// <summary>
    /// The list of product types is built once and kept for later calls. This means a change to
    /// ProductCodes after the first call has no effect. Concurrent first calls are not
    /// synchronized.
    /// </summary>
    private static MemberInfo[] GetLicenseMembers(string memberName)
    {
        if (_productTypes == null)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Type[] allLibClasses = null;
            try
            {
                allLibClasses = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // If some types in the assembly fail to load, the ones that did load are still
                // used.
                allLibClasses = ex.Types.Where(t => t != null).ToArray();
            }

            // filter classes by Product code defined in product class
            _productTypes = new List<Type>(allLibClasses.Where(p => p.IsSubclassOf(typeof(DefaultProduct)) && !_allProductTypes.Contains(p)));
            // Product subclasses found by reflection come first, followed by the fixed list.
            // FindLicense stops at the first match, so this order decides which license wins.
            _productTypes.AddRange(_allProductTypes);
            string[] productCodes = ProductCodes.Split(",;".ToCharArray());
            // Each product type needs a public parameterless constructor, because it is created
            // here just to read its codes.
            _productTypes = _productTypes.Where(p => productCodes.Any(pc => (p.GetConstructor(new Type[] { }).Invoke(null) as DefaultProduct).ProductCodes.Split(',').Contains(pc))).ToList();
        }

        var genericType = typeof(LicenseHolder<>);
        MemberInfo[] memberInfos = new MemberInfo[_productTypes.Count];
        for (int index = 0; index < _productTypes.Count; index++)
        {
            MemberInfo[] members = genericType.MakeGenericType(_productTypes[index]).GetMember(memberName, BindingFlags.Static | BindingFlags.Public);
            // Each closed LicenseHolder type must expose a public static member with this name.
            // Otherwise members[0] throws.
            memberInfos[index] = members[0];
        }
        return memberInfos;
    }

    /// <summary>
    /// Returns the first valid license. If there is none, it returns a Licensed or expired one
    /// chosen by comparing status messages. It returns null only when no license qualifies at all.
    /// </summary>
    private static LicenseBase<DefaultProduct> FindLicense(string memberName)
    {
        LicenseBase<DefaultProduct> found = null;
        

        foreach (MemberInfo memberInfo in GetLicenseMembers(memberName))
        {
            LicenseBase<DefaultProduct> data = ((PropertyInfo)memberInfo).GetValue(null) as LicenseBase<DefaultProduct>;
            LicenseStatus state;
            if (IsValidLicense(data, out state))
            {
                found = data;
                break;
            }
            if (state == LicenseStatus.Licensed || state == LicenseStatus.ExpiredLicense)
            {
                // Among the fallback licenses, the one whose StatusMessage sorts last in ordinal
                // order is kept.
                if (found == null || String.CompareOrdinal(found.StatusMessage, data.StatusMessage) < 0)
                {
                    // A Licensed license that failed validation is wrapped as expired. A license
                    // that is already expired is kept as it is.
                    found = state != LicenseStatus.Licensed ? data : (new ExpiredLicense<DefaultProduct>(data));
                }
            }
            // An Activated license, or an Invalid one for the enterprise product, ends the search
            // at once. It replaces any fallback found before it.
            if (state == LicenseStatus.Activated || (state == LicenseStatus.Invalid && data.Product is StudioEnterpriseProduct))
            {
                found = data;
                break;
            }
        }
        return found;
    }

    internal static LicenseBase<DefaultProduct> GetDesignTimeLicense()
    {
        return FindLicense("DesignTimeLicense");
    }

    internal static LicenseBase<DefaultProduct> GetRunTimeLicense()
    {
        return FindLicense("RunTimeLicense");
    }

    /// <summary>
    /// Prefers a valid Licensed license for any product in the list. Otherwise it falls back to the
    /// last valid, Activated or Licensed license it saw, then to this product's own license, and
    /// finally to an unlicensed one.
    /// </summary>
    internal static LicenseBase<DefaultProduct> GetRunTimeLicenseFor(DefaultProduct product)
    {
        MemberInfo[] runtimeLicenseMembers = GetLicenseMembers("RunTimeLicense");
        LicenseBase<DefaultProduct> licenseToReturn = null;

        foreach (MemberInfo memberInfo in runtimeLicenseMembers)
        {

            LicenseBase<DefaultProduct> data = ((PropertyInfo)memberInfo).GetValue(null) as LicenseBase<DefaultProduct>;

            // Remembers this product's own license only while nothing better has been found. Later
            // matches below replace it.
            if (licenseToReturn == null && data.Product.Equals(product))
            {
                licenseToReturn = data;
            }

            LicenseStatus state;
            // An Activated license is accepted here even though it fails IsValidLicense.
            if (IsValidLicense(data, out state) || state == LicenseStatus.Activated)
            {
                if (state == LicenseStatus.Licensed)
                {
                    return data;
                }

                licenseToReturn = data;
            } else if (state == LicenseStatus.Licensed)
            {
                licenseToReturn = data;
            }
        }

        if (licenseToReturn == null)
        {
            licenseToReturn = CreateUnlicensed(product, true);
        }
        else if (licenseToReturn.Status == LicenseStatus.Licensed)
        {
            licenseToReturn = new ExpiredLicense<DefaultProduct>(licenseToReturn);
        }

        return licenseToReturn;
    }

    //所有产品
    private static Type[] _allProductTypes = new Type[]
    {
        typeof(WpfProduct),
        typeof(WinFormsProduct),
        typeof(XamarinStudioProduct),
        typeof(XamarinIosProduct),
        typeof(XamarinAndroidProduct),
        typeof(UwpProduct),
        typeof(BlazorProduct),
        typeof(AspNetMvcProduct),
        typeof(AspNetWebFormsProduct),
        typeof(WinUIProduct),
        typeof(WinUIMauiProduct),
        typeof(DataServicesProduct),
        typeof(WinFormsDataServicesProduct),
        typeof(WpfJpProduct),
        typeof(WinFormsJpProduct),
        typeof(XamarinStudioJpProduct),
        typeof(XamarinIosJpProduct),
        typeof(XamarinAndroidJpProduct),
        typeof(UwpJpProduct),
        typeof(BlazorJpProduct),
        typeof(AspNetMvcJpProduct),
        typeof(AspNetWebFormsJpProduct),
        typeof(WinUIJpProduct),
        typeof(DataServicesJpProduct),
        typeof(StudioEnterpriseJpProduct),
        typeof(StudioEnterpriseProduct)
    };

    private static List<Type> _productTypes = null;
}

/// <summary>
/// Two products are equal when their ProductId values are equal. The hash code is also based only
/// on the id.
/// </summary>
internal abstract class ProductIdentity
{
    public abstract Guid ProductId
    {
        get;
    }

    public abstract string ProductName
    {
        get;
    }

    public abstract Version Version
    {
        get;
    }

    public virtual bool IsEvaluation
    {
        get { return false; }
    }

    public override bool Equals(object obj)
    {
        ProductIdentity other = obj as ProductIdentity;
        return other != null && ProductId == other.ProductId;
    }

    public override int GetHashCode()
    {
        return ProductId.GetHashCode();
    }
}

internal class DefaultProduct : ProductIdentity
{
    public override Guid ProductId
    {
        get { return Guid.Empty; }
    }

    public override string ProductName
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// The version comes from the executing assembly. Its Build number is what a versioned key is
    /// checked against.
    /// </summary>
    public override Version Version
    {
        get { return Assembly.GetExecutingAssembly().GetName().Version; }
    }

    /// <summary>
    /// A product code list separated by commas. A null value here makes the Split calls in
    /// LicenseManager throw, so every product that gets matched must override it.
    /// </summary>
    public virtual string ProductCodes
    {
        get { return null; }
    }
}

internal class WpfProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("c02c28b7-1c24-4109-8eb3-f99c3905f3f1"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WPF Edition"; }
    }

    public override string ProductCodes
    {
        get { return "S6"; }
    }
}

internal class WinFormsProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("da3d5d14-691f-4908-aa3c-fd3239734232"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinForms Edition"; }
    }

    public override string ProductCodes
    {
        get { return "S8"; }
    }
}

internal class StudioEnterpriseProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("331cf6cd-b73c-429f-ba79-fa2f85eebd68"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio Enterprise"; }
    }

    public override string ProductCodes
    {
        get { return "SE,SU"; }
    }
}

internal class XamarinIosProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("c2e333e5-6dae-4aaf-8903-fa1dc779d32a"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Xamarin.iOS Edition"; }
    }

    public override string ProductCodes
    {
        get { return "XI"; }
    }
}

internal class XamarinAndroidProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("18dbecd7-edc0-49d0-95d9-bdb9e5e4827f"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Xamarin.Android Edition"; }
    }

    public override string ProductCodes
    {
        get { return "XA"; }
    }
}

internal class XamarinStudioProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("de2b5824-e24d-4e7f-86d1-a87c1729993c"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio for Xamarin"; }
    }

    public override string ProductCodes
    {
        get { return "XE"; }
    }
}

internal class BlazorProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("6631ee67-fec7-45b0-a771-4ec75cd748e3"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Blazor Edition"; }
    }

    public override string ProductCodes
    {
        get { return "BZ"; }
    }
}

internal class UwpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("9afa522c-ea0b-47fe-ae14-7d9225612767"); }
    }

    public override string ProductName
    {
        get { return "VelteNor UWP Edition"; }
    }

    public override string ProductCodes
    {
        get { return "AJ"; }
    }
}

internal class AspNetMvcProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("839e1737-f256-46ea-b391-50da451c13a4"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET MVC Edition"; }
    }

    public override string ProductCodes
    {
        get { return "AH"; }
    }
}

internal class AspNetWebFormsProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("66129dc3-6206-4481-af49-00d38c22db2d"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET WebForms Edition"; }
    }

    public override string ProductCodes
    {
        get { return "S9,AW"; }
    }
}

internal class WinUIProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("2a3824b1-d97d-4084-9803-135f20af54e6"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinUI Edition"; }
    }

    public override string ProductCodes
    {
        get { return "WU"; }
    }
}

internal class WinUIMauiProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("3d3dac88-91bd-48be-be2d-c1e72c71a8ae"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinUI & MAUI Edition"; }
    }

    public override string ProductCodes
    {
        get { return "WM"; }
    }
}

internal class DataServicesProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("c5bb0312-acb6-46b4-9748-9c15cad46228"); }
    }

    public override string ProductName
    {
        get
        {
            return "VelteNor Data Services Edition";
        }
    }

    public override string ProductCodes
    {
        get { return "DS"; }
    }
}

internal class WinFormsDataServicesProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("44f06ce6-f604-4c52-9e69-a00cf1af27fb"); }
    }

    public override string ProductName
    {
        get
        {
            return "VelteNor WinForms Data Services Edition";
        }
    }

    public override string ProductCodes
    {
        get { return "WD"; }
    }

    
}

/// <summary>
/// The JP products reuse the same codes as the matching products without JP. Because of that, a
/// code alone cannot tell them apart; only the product id can.
/// </summary>
internal class WpfJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("4327EAF8-AA02-40A6-B9F6-3D007C039055"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WPF Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "S6"; }
    }
}

internal class WinFormsJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("1E2DD705-CD7C-42CE-8098-C4717DF794B1"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinForms Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "S8"; }
    }
}

internal class StudioEnterpriseJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("154B86E3-6B5B-4B2E-ACDC-91D24D249879"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio Enterprise JP"; }
    }

    public override string ProductCodes
    {
        get { return "SE,SU"; }
    }
}

internal class XamarinIosJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("C617BC79-C041-4111-B472-AD2C5A5AD5F2"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Xamarin.iOS Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "XI"; }
    }
}

internal class XamarinAndroidJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("326784EA-3999-4598-9A3A-BD36CA1142FE"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Xamarin.Android Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "XA"; }
    }
}

internal class XamarinStudioJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("EB58417C-27BB-4F62-ACFA-4D36582D2D0C"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio for Xamarin JP"; }
    }

    public override string ProductCodes
    {
        get { return "XE"; }
    }
}

internal class BlazorJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("24D9C311-5D6C-4BA1-81E7-7F86B9495596"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Blazor Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "BZ"; }
    }
}

internal class UwpJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("EAAD5427-BBD9-4D82-801F-6F37FB4AF9FE"); }
    }

    public override string ProductName
    {
        get { return "VelteNor UWP Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "AJ"; }
    }
}

internal class AspNetMvcJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("B78FAC6C-CC85-4A78-A08F-FF3556EDFA97"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET MVC Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "AH"; }
    }
}

internal class WinUIJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("7f8926f2-7304-4284-8fe2-b0c0874bdd6b"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinUI Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "WU"; }
    }
}

internal class DataServicesJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("a6ccfcc4-6dc5-4584-b5ee-51e5b7a76bb3"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Data Services Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "DS"; }
    }
}

internal class AspNetWebFormsJpProduct : DefaultProduct
{
    public override Guid ProductId
    {
        get { return new Guid("b874b8f2-1dae-4095-9c10-a4494c370216"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET Web Forms Edition JP"; }
    }

    public override string ProductCodes
    {
        get { return "S9,AW"; }
    }
}
