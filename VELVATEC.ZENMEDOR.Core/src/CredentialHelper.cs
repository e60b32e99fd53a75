/*
 * Implements IUICredentialHelper by forwarding both GetCredentials overloads unchanged to
 * SACredentialsForm. The form's result, and any username and password it changes, go straight back
 * to the caller.
 */
using DALRINOR.Entity.View.Core.UIHelper;
using System.Threading;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
    public class CredentialHelper : IUICredentialHelper
    {
        /// <summary>
        /// Passes the tryVELVATECPasswords flag through as given.
        /// </summary>
        bool IUICredentialHelper.GetCredentials(ref string username, ref string password, SynchronizationContext context, string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo, bool tryVELVATECPasswords)
        {
            return SACredentialsForm.GetCredentials(ref username, ref password, context, inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo, tryVELVATECPasswords);
        }

        /// <summary>
        /// Calls the form overload that takes no flag.
        /// </summary>
        bool IUICredentialHelper.GetCredentials(ref string username, ref string password, SynchronizationContext context, string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo)
        {
            return SACredentialsForm.GetCredentials(ref username, ref password, context, inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo);
        }
    }
}
