/// <summary>
/// Checks the run-time license and reports failure by throwing UnauthorizedAccessException.
/// Validate maps the status from the license lookup to a numeric flag: 1 invalid or missing, 2
/// expired, 3 other, 4 valid, 5 evaluation. It stores the flag in licenseFlavor and passes flag
/// minus one to GetMessage to pick a text from Messages. A caller accepted by
/// TrustedAssemblyAttribute.IsTrustedCaller counts as valid without a lookup. Only a valid result
/// makes later calls skip the lookup. LicenseClassAttribute carries no data.
/// </summary>
[global::System.AttributeUsage(global::System.AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
sealed class LicenseClassAttribute : global::System.Attribute
{
    public LicenseClassAttribute()
    {
    }
}

static class LicenseValidator
{
    /// <summary>
    /// The accepted range checked after the lookup is 4 to 5; values 1 to 3 are failure codes set
    /// inline.
    /// </summary>
    private const int FlagValid = 4;
    private const int FlagEvaluation = 5;

    internal static string LicenseKeyText;
    private static bool TrialMessageShownValue;

    /// <summary>
    /// When nothing has been assigned, the getter builds a fixed comma-separated list of codes.
    /// Assigning null makes the next read build that list again.
    /// </summary>
    internal static string LicenseKeys
    {
        get
        {
            if (LicenseKeyText == null)
            {
                LicenseKeyText += "SE,DS";
                LicenseKeyText += ",SU,WD";
                LicenseKeyText += ",S6,S8,BZ,AJ,AH,WU,XI,XA,XE";
            }
            return LicenseKeyText;
        }
        set
        {
            LicenseKeyText = value;
        }
    }

    /// <summary>
    /// Verifies the runtime license.
    /// </summary>
    internal static void Validate()
    {
        // Set only on the accepted-caller path; after that, every call returns here at once.
        if (checkedLicense)
        {
            return;
        }

        global::System.Nullable<int> trialDays = null;
        var flag = 0;
        // IsDeveloperTeamLicense returns false, so this design-time branch is skipped and flag
        // stays 0.
        if (IsDeveloperTeamLicense())
        {
            var licenseTrialInfo = GetProductLicInfo();
            LicenseStatus status = licenseTrialInfo.Status;
            if (status != LicenseStatus.Valid && status == LicenseStatus.Evaluation)
            {
                trialDays = new global::System.Nullable<int>(licenseTrialInfo.GetTrialDaysLeft());
                if (status == default(LicenseStatus) || status == LicenseStatus.Invalid)
                {
                    flag = 1;
                }
                else if (status == LicenseStatus.Expired)
                {
                    flag = 2;
                }
                else
                {
                    flag = 3;
                }
                string msg = GetMessage(status == default(LicenseStatus) ? 0 : flag - 1, trialDays);
                PopupMessage(msg, () => {
                    throw new global::System.UnauthorizedAccessException(msg);
                });
            }
        }

        // Once licenseFlavor holds FlagValid, the lookup is skipped and the cached value is used
        // below.
        if (licenseFlavor != FlagValid)
        {
            if (TrustedAssemblyAttribute.IsTrustedCaller())
            {
                checkedLicense = true;
                licenseFlavor = flag = FlagValid;
            }
            else
            {
                // A null result leaves flag at 0, and the range check below then shows the first
                // message through GetMessage's clamp of index -1 to 0.
                var trialLicense = GetLicInfo();
                if (trialLicense != null)
                {
                    LicenseStatus kind = trialLicense.Status;
                    if (kind == LicenseStatus.Valid)
                    {
                        flag = FlagValid;
                    }
                    else if (flag < FlagValid && kind == LicenseStatus.Evaluation)
                    {
                        flag = FlagEvaluation;
                        trialDays = trialLicense.GetTrialDaysLeft();
                    }
                    else if (kind == default(LicenseStatus) || kind == LicenseStatus.Invalid)
                    {
                        flag = 1;
                    }
                    else if (kind == LicenseStatus.Expired)
                    {
                        flag = 2;
                    }
                    else
                    {
                        flag = 3;
                    }

                    // Stored for every outcome, but only FlagValid makes later calls skip the
                    // lookup.
                    licenseFlavor = flag;
                }
            }
        }
        else
        {
            flag = licenseFlavor;
        }

        // Any flag outside 4..5 fails. Example: an expired license gives flag 2, GetMessage(1,
        // null) picks the second text, and the callback throws UnauthorizedAccessException
        // carrying that text.
        if (flag < FlagValid || flag > FlagEvaluation)
        {
            var copy = trialDays;
            string msg = GetMessage(flag - 1, copy);
            PopupMessage(msg, () => {
                throw new global::System.UnauthorizedAccessException(msg);
            });
            return;
        }

        // An evaluation license passes, and TrialMessageShownValue limits the trial text to one
        // production. Example: 12 days left gives GetMessage(4, 12), whose {0} becomes 12.
        if (flag == FlagEvaluation && !TrialMessageShownValue)
        {
            TrialMessageShownValue = true;
            var copy = trialDays;
            string msg = GetMessage(flag - 1, copy);
            PopupMessage(msg);
        }
    }

    private static string GetMessage(int flag, global::System.Nullable<int> num)
    {
        var licenseMessages = LicenseValidator.Messages;
        // Negative indexes fall back to 0, the first message.
        if (flag < 0 || flag > licenseMessages.Length)
        {
            flag = 0;
        }
        string text = licenseMessages[flag];
        // Only texts containing "{0}" are formatted; a null day count formats as an empty string.
        if (text.IndexOf("{0}") > -1)
        {
            var copy = num;
            text = string.Format(text, copy);
        }
        return text;
    }

    /// <summary>
    /// Shows nothing itself and only runs the callback. The failure paths therefore throw through
    /// it, and the evaluation path, which passes no callback, has no visible effect.
    /// </summary>
    private static void PopupMessage(string msg, global::System.Action callback = null)
    {
        if (callback != null)
        {
            callback();
        }
    }

    private static LicenseBase<DefaultProduct> GetLicInfo()
    {
        // Sets LicenseManager.ProductCodes from LicenseKeys before each lookup, so the lookup for
        // product uses the current code list.
        LicenseManager.ProductCodes = LicenseKeys;
        return LicenseManager.GetRunTimeLicenseFor(product);
    }

    /// <summary>
    /// When no design-time license is found, falls back to an object that
    /// LicenseManager.CreateUnlicensed builds for product.
    /// </summary>
    private static LicenseBase<DefaultProduct> GetProductLicInfo()
    {
        LicenseBase<DefaultProduct> trialInfo;
        LicenseStatus kind;
        string oname;

        LicenseManager.ProductCodes = LicenseKeys;
        trialInfo = LicenseManager.GetDesignTimeLicense();
        if (trialInfo != null)
        {
            trialInfo.GetKindNameAndTrialDaysLeft(out kind, out oname);
        }
        else
        {
            trialInfo = LicenseManager.CreateUnlicensed(product, false);
        }
        return trialInfo;
    }

    private static bool IsDeveloperTeamLicense()
    {
        return false;
    }

    internal static string[] Messages = new string[]
    {
        "The VelteNor license key is invalid or missing.",
        "The VelteNor license key has expired. Please rebuild the app with a new key.",
        "Your VelteNor trial license has expired.",
        "Your VelteNor license is valid.",
        "This app was built using an evaluation copy of VelteNor license. You have {0} days remaining."
    };

    /// <summary>
    /// The product instance passed to every license lookup in this class.
    /// </summary>
    private static DefaultProduct product = new DataServicesProduct();
    private static bool checkedLicense = false;
    /// <summary>
    /// int.MinValue marks "not yet checked" because it can never equal FlagValid.
    /// </summary>
    private static int licenseFlavor = int.MinValue;
}
