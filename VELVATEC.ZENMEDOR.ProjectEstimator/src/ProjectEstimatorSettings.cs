using System;

using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.ProjectEstimator
{
	/// <summary>
	/// The saved settings of the project estimator that its exports use: the folder of the last
	/// export, offered first by the next export's save dialog.
	/// </summary>
	[Serializable]
	public class ProjectEstimatorSettings : PluginSettingsBase
	{
		private string _LastExportPath = string.Empty;

		public string LastExportPath
		{
			get { return _LastExportPath; }
			set
			{
				if (_LastExportPath != value)
				{
					_LastExportPath = value;
					OnPropertyChanged("LastExportPath");
				}
			}
		}
	}
}
