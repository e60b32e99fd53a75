/*
 * Implements the credential-prompt interface by handing both overloads straight to
 * SACredentialsForm.GetCredentials, so every argument and the result pass through unchanged.
 */
namespace VELVATEC.Common.DB
{
	using System.Threading;
	using static DALRINOR.Entity.View.Core.UIHelper;

	/// <summary>
	/// Both methods are explicit interface implementations, so callers can reach them only through
	/// an IUICredentialHelper reference, not a CredentialHelper variable.
	/// </summary>
	public class CredentialHelper : IUICredentialHelper
	{
		/// <summary>
		/// Because username and password are ref, any values the form assigns overwrite the
		/// caller's variables, and its bool result is returned as is.
		/// </summary>
		bool IUICredentialHelper.GetCredentials
			(
			ref string username,
			ref string password,
			SynchronizationContext context,
			string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo,
			bool tryVELVATECPasswords
			)
		{
			return SACredentialsForm.GetCredentials
				(
				ref username,
				ref password,
				context,
				inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo,
				tryVELVATECPasswords
				);
		}

		bool IUICredentialHelper.GetCredentials
			(
			ref string username,
			ref string password,
			SynchronizationContext context,
			string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo
			)
		{
			// Same as the overload above but without tryVELVATECPasswords, leaving that choice to
			// SACredentialsForm's own overload.
			return SACredentialsForm.GetCredentials
				(
				ref username,
				ref password,
				context,
				inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo
				);
		}

	} // public class CredentialHelper
} // namespace VELVATEC.Common.DB
