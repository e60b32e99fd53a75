#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.PCL;
using DALRINOR.ExceptionHandling.WinForms;
using PortableUtils = DALRINOR.Common.PCL.PortableUtils;

#endregion

namespace DALRINOR.Common.WinForms
{
	[System.Diagnostics.DebuggerDisplay( "ToString()" )]
	public partial class AboutForm : DALRINORBaseForm
	{
		#region Fields (5)

		/// <summary>
		/// Shown in the picture box when not null; when null, the picture box is hidden instead.
		/// </summary>
		private Image _LogoImage;

		/// <summary>
		/// Copied unchanged to the last info label; constructors without this argument pass
		/// string.Empty.
		/// </summary>
		private string _AdditionalText;
		/// <summary>
		/// Supplies both the assembly whose attributes fill the labels and the entries for the
		/// referenced-assemblies list.
		/// </summary>
		private IVersionInfoProvider _VersionProvider;

		#endregion Fields 

		#region Constructors (6) 

		public AboutForm()
			: this( new SimpleVersionProvider( Assembly.GetEntryAssembly() ), null, string.Empty )
		{
		}

		public AboutForm( string additionalText )
			: this( new SimpleVersionProvider( Assembly.GetEntryAssembly() ), null, additionalText )
		{
		}

		public AboutForm( Assembly assembly )
			: this( new SimpleVersionProvider( assembly ), null, string.Empty )
		{
		}

		public AboutForm( Assembly assembly, string additionalText )
			: this( new SimpleVersionProvider( assembly ), null, additionalText )
		{
		}

		public AboutForm( Image logoImage )
			: this( new SimpleVersionProvider( Assembly.GetEntryAssembly() ), logoImage, string.Empty )
		{
		}

		public AboutForm( Image logoImage, string additionalText )
			: this( new SimpleVersionProvider( Assembly.GetEntryAssembly() ), logoImage, additionalText )
		{
		}

		public AboutForm( Assembly assembly, Image logoImage )
			: this( new SimpleVersionProvider( assembly ), logoImage, string.Empty )
		{
		}

		public AboutForm( Assembly assembly, Image logoImage, string additionalText )
			: this( new SimpleVersionProvider( assembly ), logoImage, additionalText )
		{
		}

		/// <summary>
		/// Throws ArgumentNullException for a null provider, but only after InitializeComponent has
		/// already built the controls; logoImage and additionalText may be null.
		/// </summary>
		public AboutForm( IVersionInfoProvider versionProvider, Image logoImage, string additionalText )
		{
			InitializeComponent();
			if( versionProvider == null ) throw new ArgumentNullException( "versionProvider" );
			_VersionProvider = versionProvider;
			_LogoImage = logoImage;
			_AdditionalText = additionalText;
			// Width -2 makes a WinForms ListView column size itself to fit both its header and its
			// contents; this runs on Shown because Load, which fills the list, has finished by
			// then.
			Shown += ( s, e ) =>
			         {
				         foreach( ColumnHeader column in _ReferencedAssembliesListView.Columns )
					         column.Width = -2;
			         };
		}

		#endregion Constructors 

		#region Methods (4) 

		// Private Methods (4) 

		private void AboutForm_Load( object sender, EventArgs e )
		{
			// Any failure is shown to the user instead of propagating, so the dialog still opens
			// with whatever labels were set before the exception.
			try
			{
				Initialize();
			}
			catch( Exception ex )
			{
				PortableUtils.DisplayException( ex, this );
			}
		}

		private void _SystemInfoButton_Click( object sender, EventArgs e )
		{
			try
			{
				// Failure to start the process is caught by the bare catch below and reported in a
				// message box owned by this form.
				System.Diagnostics.Process.Start( "MSInfo32.exe" );
			}
			catch
			{
				MessageBox.Show( this,
				                 "Unable to start \"MSInfo32.exe\"",
				                 "Unable to start...",
				                 MessageBoxButtons.OK,
				                 MessageBoxIcon.Exclamation );
			}
		}

		/// <summary>
		/// Order matters here: the product label's text must be set before the title's visibility
		/// test compares against it, and both before the caption is chosen.
		/// </summary>
		private void Initialize()
		{
			if( _LogoImage != null )
			{
				_LogoPicturebox.Image = _LogoImage;
			}
			else
			{
				_LogoPicturebox.Visible = false;
			}

			Assembly assembly = _VersionProvider.Assembly;

			//Product, Title, Description, Company, Copyright, Trademark, Culture,
			AssemblyProductAttribute assemblyProductAttribute = assembly.GetAttribute<AssemblyProductAttribute>();
			AssemblyTitleAttribute assemblyTitleAttribute = assembly.GetAttribute<AssemblyTitleAttribute>();
			AssemblyDescriptionAttribute assemblyDescriptionAttribute = assembly.GetAttribute<AssemblyDescriptionAttribute>();
			AssemblyCompanyAttribute assemblyCompanyAttribute = assembly.GetAttribute<AssemblyCompanyAttribute>();
			AssemblyCopyrightAttribute assemblyCopyrightAttribute = assembly.GetAttribute<AssemblyCopyrightAttribute>();
			AssemblyTrademarkAttribute assemblyTrademarkAttribute = assembly.GetAttribute<AssemblyTrademarkAttribute>();
			AssemblyCultureAttribute assemblyCultureAttribute = assembly.GetAttribute<AssemblyCultureAttribute>();

			Version assemblyVersion;
			Version fileVersion;

			SimpleVersionProvider.GetVersionInfo( _VersionProvider.Assembly, out assemblyVersion, out fileVersion );

			_AssemblyProductLabel.Text = assemblyProductAttribute == null ? string.Empty : assemblyProductAttribute.Product;
			_AssemblyProductLabel.Visible = ( assemblyProductAttribute != null );

			_AssemblyTitleLabel.Text = assemblyTitleAttribute == null ? string.Empty : assemblyTitleAttribute.Title;
			// The title is hidden when it matches the product ignoring case; for example, product
			// "Foo" and title "FOO" shows only "Foo".
			_AssemblyTitleLabel.Visible = ( assemblyTitleAttribute != null ) &&
			                              !_AssemblyProductLabel.Text
			                                                    .Equals( _AssemblyTitleLabel.Text,
			                                                             StringComparison.OrdinalIgnoreCase );

			// The caption prefers the product, then the title, then plain "About".
			if( _AssemblyProductLabel.Visible ) { Text = @"About " + _AssemblyProductLabel.Text; }
			else if( _AssemblyTitleLabel.Visible ) { Text = @"About " + _AssemblyTitleLabel.Text; }
			else { Text = @"About"; }

			_AssemblyDescriptionLabel.Text = assemblyDescriptionAttribute == null
				                                 ? string.Empty
				                                 : assemblyDescriptionAttribute.Description;
			_AssemblyDescriptionLabel.Visible = ( assemblyDescriptionAttribute != null );

			// The company label is always hidden, whatever the attribute holds.
			_AssemblyCompanyLabel.Visible = false;

			if( ( assemblyCopyrightAttribute != null ) && !string.IsNullOrEmpty( assemblyCopyrightAttribute.Copyright ) )
			{
				string assemblyCopyright = assemblyCopyrightAttribute == null ? string.Empty : assemblyCopyrightAttribute.Copyright;
				if( !assemblyCopyright.ToLower().Contains( "copyright" ) )
				{
					assemblyCopyright = "Copyright " + assemblyCopyright;
				}
				_AssemblyCopyrightLabel.Text = assemblyCopyright;
			}
			else
			{
				_AssemblyCopyrightLabel.Visible = false;
			}

			if( ( assemblyTrademarkAttribute != null ) && !string.IsNullOrEmpty( assemblyTrademarkAttribute.Trademark ) )
			{
				string assemblyTrademark = assemblyTrademarkAttribute == null ? string.Empty : assemblyTrademarkAttribute.Trademark;
				if( !assemblyTrademark.ToLower().Contains( "trademark" ) )
				{
					assemblyTrademark = "Trademark " + assemblyTrademark;
				}
				_AssemblyTrademarkLabel.Text = assemblyTrademark;
			}
			else
			{
				_AssemblyTrademarkLabel.Visible = false;
			}

			if( ( assemblyCultureAttribute != null ) && !string.IsNullOrEmpty( assemblyCultureAttribute.Culture ) )
			{
				string cultureString = assemblyCultureAttribute == null ? string.Empty : assemblyCultureAttribute.Culture;
				_AssemblyCultureLabel.Text = "Assembly Culture: " + cultureString;
			}
			else
			{
				_AssemblyCultureLabel.Visible = false;
			}

			// Version.ToString(4) throws ArgumentException when the version lacks build or
			// revision parts; Load's catch then reports it, and the additional text and list are
			// left unfilled.
			_AssemblyVersionLabel.Text = string.Format( "Assembly Version: {0}", assemblyVersion.ToString( 4 ) );
			_AssemblyFileVersionLabel.Text = string.Format( "File Version: {0}", fileVersion.ToString( 4 ) );

			_AdditionalTextLabel.Text = _AdditionalText;

			// Each entry has its own try, so one failing entry is traced and skipped while the
			// rest are still added. The item is added before its sub-items, so a failing entry can
			// stay in the list with empty version columns.
			foreach( VersionInfo versionInfo in _VersionProvider.GetVersionInfos() )
			{
				string assemblyName = versionInfo.AssemblyName;
				Version version = versionInfo.AssemblyVersion;
				Version fileVesion = versionInfo.FileVersion;

				try
				{
					ListViewItem item = _ReferencedAssembliesListView.Items.Add( assemblyName );
					item.SubItems.Add( version.ToString( 4 ) );
					item.SubItems.Add( fileVesion.ToString( 4 ) );
				}
				catch( Exception ex )
				{
					System.Diagnostics.Trace.WriteLine( "Swallowed exception (" + ex.GetType().Name + ") Adding Referenced Assembly to ListView: " + ex.ToString(), "AboutForm" );
				}
			}
		}

		/// <summary>
		/// Only the designer container is disposed here; the logo image passed to the constructor
		/// is not, so the caller keeps ownership of it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Methods 
	}
}
