/*
 * Static access point for UI dialogs. Its three properties hold implementations that are assigned
 * from outside, and each static method passes its arguments unchanged to Helper and returns
 * Helper's Task<DialogResult>. Nothing in this class assigns those properties, so Helper must be
 * set before any call, or every forwarding method throws NullReferenceException. The nested
 * interfaces are the contracts: IUIHelper covers asynchronous editing of items, properties,
 * property instances and model lists. IUIHelperNonAsync covers synchronous message boxes, and
 * IUICredentialHelper covers credential prompts.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.View.Core.MessageHelpers;

namespace DALRINOR.Entity.View.Core
{
    public static class UIHelper
    {
        /// <summary>
        /// MessageBox and CredentialHelper are only stored here. Callers use them directly, since
        /// no wrapper method forwards to them.
        /// </summary>
        public static IUICredentialHelper CredentialHelper { get; set; }
        public static IUIHelper Helper { get; set; }
        public static IUIHelperNonAsync MessageBox { get; set; }

        public static Task<DialogResult> EditItem(ICTTSettings settings, object container)
        {
            return Helper.EditItem(settings, container);
        }

        public static Task<DialogResult> EditItem(object container)
        {
            return Helper.EditItem(container);
        }
        
        public static Task<DialogResult> AddItem(ICTTSettings settings, object container)
        {
            return Helper.AddItem(settings, container);
        }

        public static Task<DialogResult> EditProperty(ICTTSettings settings, object container, PropertyInfo property)
        {
            return Helper.EditProperty(settings, container, property);
        }
        
        public static Task<DialogResult> EditProperties(ICTTSettings settings, object container, IEnumerable<PropertyInfo> properties)
        {
            return Helper.EditProperties(settings, container, properties);
        }

        public static Task<DialogResult> EditPropertyInstances(ICTTSettings settings, IEnumerable<PropertyInstanceBase> instances)
        {
            return Helper.EditPropertyInstances(settings, instances);
        }

        /// <summary>
        /// These constraints repeat those on IUIHelper.EditModelList, which the forwarding call
        /// needs in order to compile.
        /// </summary>
        public static Task<DialogResult> EditModelList<T>(string formTitle, ICTTSettings settings, IModelList<T> modelList)
            where T : IDisplayModel, IDatabaseEntity, new()
        {
            return Helper.EditModelList(formTitle, settings, modelList);
        }

        public static Task<DialogResult> EditModelList<T>(string formTitle, IModelList<T> modelList)
            where T : IDisplayModel, IDatabaseEntity, new()
        {
            return Helper.EditModelList(formTitle, modelList);
        }

        /// <summary>
        /// Every member returns a Task, so callers can await the dialog's outcome.
        /// </summary>
        public interface IUIHelper
        {
            Task<DialogResult> EditItem(ICTTSettings settings, object container);
            Task<DialogResult> EditItem(object container);
            Task<DialogResult> AddItem(ICTTSettings settings, object container);
            Task<DialogResult> EditProperty(ICTTSettings settings, object container, PropertyInfo property);
            Task<DialogResult> EditProperties(ICTTSettings settings, object container, IEnumerable<PropertyInfo> properties);
            Task<DialogResult> EditPropertyInstances(ICTTSettings settings, IEnumerable<PropertyInstanceBase> instances);
            Task<DialogResult> EditModelList<T>(string formTitle, ICTTSettings settings, IModelList<T> modelList)
                where T : IDisplayModel, IDatabaseEntity, new();
            Task<DialogResult> EditModelList<T>(string formTitle, IModelList<T> modelList)
                where T : IDisplayModel, IDatabaseEntity, new();
        }

        /// <summary>
        /// The overloads grow one parameter at a time from text alone up to the full set. After
        /// options they split into a help-file path, a help-button flag, and a help path with a
        /// keyword or a navigator and parameter.
        /// </summary>
        public interface IUIHelperNonAsync
        {
            DialogResult Show(string text);
            DialogResult Show(string text, string caption);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton, MessageBoxOptions options);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton, MessageBoxOptions options, bool displayHelpButton);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath, HelpNavigator navigator);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton,
                MessageBoxOptions options, string helpFilePath, string keyword);
            DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath,
                HelpNavigator navigator, object param);
        }

        public interface IUICredentialHelper
        {
            /// <summary>
            /// Username and password are passed by ref, so values passed in can act as defaults,
            /// and whatever the implementation writes back is returned through them along with the
            /// bool. The caller's SynchronizationContext and a message string are handed over with
            /// the request.
            /// </summary>
            bool GetCredentials(ref string username, ref string password, SynchronizationContext context, string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo);
            /// <summary>
            /// The same request with one extra bool flag, passed through as given.
            /// </summary>
            bool GetCredentials(ref string username, ref string password, SynchronizationContext context, string inOrderToContinuePleaseProvideSaOrEquivalentCredentialsForConnectingTo, bool tryVELVATECPasswords);
        }
    }
}
