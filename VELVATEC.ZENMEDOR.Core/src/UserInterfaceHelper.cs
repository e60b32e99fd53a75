/*
 * Sets up process-wide UI services and routes a property-inclusion editor call through a
 * replaceable static hook. The UserInterfaceHelper constructor installs the Windows Forms message
 * box adapter and a CredentialHelper into UIHelper's static properties. UIDBHelper.Helper must be
 * assigned before EditPropertyInclusion is called.
 */
using System.Collections.Generic;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
    public partial class UserInterfaceHelper : DALRINOR.Entity.View.Core.UIHelper.IUIHelper,DALRINOR.Entity.Storage.UIDBHelper.IUIDBHelper
    {
        public UserInterfaceHelper()
        {
            DALRINOR.Entity.View.Core.UIHelper.MessageBox = new UserInterfaceHelperNonAsync();
            DALRINOR.Entity.View.Core.UIHelper.CredentialHelper = new CredentialHelper();
        }
    }
    public class PropertyDefinitionWrapper
    {
        public PropertyDefinitionWrapper()
        {

        }
    }

    public static class UIDBHelper
    {
        public static void EditPropertyInclusion(IEnumerable<PropertyDefinitionWrapper> props)
        {
            // Forwards to whatever implementation is stored in Helper; if it is still null, this
            // throws a NullReferenceException.
            Helper.EditPropertyInclusion(props);
        }
        public interface IUIDBHelper : DALRINOR.Entity.View.Core.UIHelper.IUIHelper
        {
            void EditPropertyInclusion(IEnumerable<PropertyDefinitionWrapper> props);
        }
        public static IUIDBHelper Helper { get; set; }
    }
}
