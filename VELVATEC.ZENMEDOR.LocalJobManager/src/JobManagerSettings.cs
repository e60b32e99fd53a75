using System;

using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// The saved settings of the local job manager: the job list filters and the job window's dock
	/// layout (the recent jobs list is kept by PluginSettingsBase).
	/// </summary>
	[Serializable]
	public class JobManagerSettings : PluginSettingsBase
	{
		private ContractListFormSettings _ContractListFormSettings;
		private string _JobManagerDockParentDockPanelStateXML = string.Empty;

		/// <summary>
		/// The filters of the job lists (open, delete, check out/in...).
		/// </summary>
		public ContractListFormSettings ContractListFormSettings
		{
			get
			{
				if (_ContractListFormSettings == null)
					_ContractListFormSettings = new ContractListFormSettings();
				return _ContractListFormSettings;
			}
		}

		/// <summary>
		/// The dock layout of the job window; empty means the default layout.
		/// </summary>
		public string JobManagerDockParentDockPanelStateXML
		{
			get { return _JobManagerDockParentDockPanelStateXML; }
			set
			{
				if (_JobManagerDockParentDockPanelStateXML != value)
				{
					_JobManagerDockParentDockPanelStateXML = value;
					OnPropertyChanged("JobManagerDockParentDockPanelStateXML");
				}
			}
		}
	}
}
