/*
 * Gathers shared contracts: view building over generic grid and property types, user identity,
 * remodelable display items, property and category models, refreshable lookups, exception display,
 * version information, commands and typed custom settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// Extends the non-generic IViewBuilder, and createdProperty is an out parameter that any
    /// implementation must assign before returning normally.
    /// </summary>
    public interface IViewBuilder<TGrid, TProperty> : IViewBuilder
    {
        void CreateView(PropertyMetaData pmd, TGrid grid, TProperty parentProperty, string nestedProperty,
                        object bindingContext, out TProperty createdProperty);
    }

	public interface IUserInfo
	{
		string UserName { get; set; }
		string Password { get; set; }
		int ID { get; set; }
        Guid SessionID { get; }
	}

    /// <summary>
    /// Clone returns the interface type, and ApplySetting takes another IRemodelable, so items can
    /// copy settings without knowing concrete classes.
    /// </summary>
    public interface IRemodelable : INotifyPropertyChanged
	{
		bool Visible { get; set; }
		int Index { get; set; }
        string Name { get; }
		void ApplySetting(IRemodelable toUse);
        bool IsSelected { get; set; }
        IRemodelable Clone();
	}

    /// <summary>
    /// Property models are both change-notifying and enumerable over PropertyMetaData, and
    /// GetProperties selects by a depth string.
    /// </summary>
    public interface IPropertyModel : INotifyPropertyChanged, System.Collections.Generic.IEnumerable<PropertyMetaData>
	{
		PropertyListBase GetProperties(string depth);
		PropertyListBase Properties { get; }
	}

    public interface IPropertyCategoryModel : INotifyPropertyChanged
    {
        System.Collections.Generic.IEnumerable<PropertyCategory> GetCategories(string depth);
        System.Collections.Generic.IEnumerable<PropertyCategory> Categories { get; }
    }

    public interface IEnhancedLookupBase
    {
        void Refresh();
        event EventHandler Refreshed;
    }

    public interface ICommonUtils
    {
        void DisplayException(Exception ex);
        void DisplayException(Exception ex, object form);
        void DisplayException(Exception ex, object form, bool dieHard);
        void DisplayException(Exception ex, bool failHard, string msg);
    }

    public interface IVersionInfoProvider
    {
        System.Reflection.Assembly Assembly { get; }

        System.Collections.Generic.IEnumerable<VersionInfo> GetVersionInfos();
    }

    public interface ICTTCommand : ICommand
    {
        void ChangeCanExecute();
    }

    #region Settings Interfaces
    public interface ICTTSettings
    {
        /// <summary>
        /// The def argument shares the type T of the returned setting, so callers state the
        /// expected type through it.
        /// </summary>
        T GetCustomSetting<T>(string key, T def);
        void SetCustomSetting<T>(string key, T value);
    }

    public interface ISettingsContainer
    {
        string Guid { get; }
        void SettingsSaved();
    } 
    #endregion

}
