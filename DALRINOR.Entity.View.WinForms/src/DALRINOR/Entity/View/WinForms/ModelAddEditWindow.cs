/*
 * Hosts a ModelEditControl in a dockable window for adding or editing a model object, sizes the
 * window to that control, and turns its save and cancel events into dialog results. Both
 * constructors hook BindingContextChanged, so each new context disposes the previous edit control
 * and builds a fresh one. The first builds it from the context alone; the second also passes the
 * property list it was given. Lookup edit requests from the current control are re-raised by the
 * window, and saved window sizes are keyed by the bound type.
 */
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Entity.Core;
using DALRINOR.Entity.Storage;
using DALRINOR.SmartPropertyGrid;
using DALRINOR.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DALRINOR.Entity.View.WinForms
{
	public sealed class ModelAddEditWindow  : BindingDockContent
	{
		/// <summary>
		/// Property list used by the second constructor's rebuilds; the first constructor leaves it
		/// unset.
		/// </summary>
		private readonly IEnumerable<PropertyInstanceBase> _List;
		public enum AddEditMode
		{
			Add, Edit
		}
		
		private readonly AddEditMode _Mode;

		#region public members

		public ModelAddEditWindow(AddEditMode mode, ICTTSettings settings) : base(settings)
		{
			// With no settings object, the window is marked as having no settings.
			if (settings == null)
			{
				HasSettings = false;
			}

			ShowIcon = true;
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;			
			AutoSize = true;

			// The edit control is built here rather than in the constructor because it is
			// initialized from BindingContext, which is set after construction; each change replaces
			// the previous control.
			BindingContextChanged += (sender, args) =>
			{
				try
				{
					ModelEditControl control = new ModelEditControl();
					control.Initialize(BindingContext);

					// Re-raises the control's lookup request so that subscribers see this window
					// as the sender.
					control.LookupEditRequested += (o, eventArgs) => OnLookupEditRequested(eventArgs.PropertyInfo, eventArgs.TargetInstance);

					// The window height follows the control but is clamped to 150..850: a
					// 1000-pixel control gives 850, a 100-pixel one gives 150, and a 400-pixel one
					// gives 400.
					Height = Math.Min(850, Math.Max(150, control.Height));
					Width = control.Width;

					control.Saved += Save_Click;
					control.Canceled += Cancel_Click;

					// Old controls are removed only after the new one is fully built and wired,
					// just before it is added.
					RemoveEditControls();
					Controls.Add(control);
					control.AdjustLabels();

					Utilities.SetFontForAllControls(this);

					Text = string.Format("{0} {1}", mode.ToString(), BindingContext.GetType().DisplayName());
				}
				catch (Exception exception)
				{
					CommonUtils.DisplayException(exception);
				}

			};
		}

        public ModelAddEditWindow(AddEditMode mode, IEnumerable<PropertyInstanceBase> list, ICTTSettings settings) : base(settings)
        {
            _Mode = mode;
            _List = list;

            ShowIcon = true;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;

            Utilities.SetFontForAllControls(this);

            // Unlike the first constructor, the title is set only for a non-null context, but the
            // control is rebuilt either way, from the stored list.
            BindingContextChanged += (sender, args) =>
            {
                try
                {
                    if (BindingContext != null)
                    {
                        Text = $"{_Mode} {BindingContext.GetType().DisplayName()}";
                    }

                    InitializeWithoutBindingContext(_List);
                }
                catch (Exception e)
                {
                    CommonUtils.DisplayException(e);
                }
            };
        }
        #endregion

		public event EventHandler<LookupEditEventArgs> LookupEditRequested;

		private void OnLookupEditRequested(PropertyInfo propertyInfo, object targetInstance)
		{
			LookupEditRequested?.Invoke(this, new LookupEditEventArgs(propertyInfo, targetInstance));
		}

		#region protected members

		/// <summary>
		/// Each bound type gets its own key, so sizes saved for different model types stay
		/// separate; without a context, one shared fallback key is used.
		/// </summary>
		protected override string SizeSettingKey
		{
			get
			{
				if (BindingContext != null)
				{
					return "ActivityContentSizeConfig" + BindingContext.GetType().FullName;
				}

				return "ModelAddEditWindowSize";
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Initializes the edit control from the property list passed to the constructor.
		/// </summary>
		public void InitializeWithoutBindingContext()
		{
			InitializeWithoutBindingContext(_List);
		}

		/// <summary>
		/// Builds the same way as the first constructor's handler but also supplies the property
		/// list, and sets only the height, not the width.
		/// </summary>
		private void InitializeWithoutBindingContext(IEnumerable<PropertyInstanceBase> list)
		{
			ModelEditControl control = new ModelEditControl
			{
				PropertyList = list
			};
			control.Initialize(BindingContext);

			control.LookupEditRequested += (o, eventArgs) => OnLookupEditRequested(eventArgs.PropertyInfo, eventArgs.TargetInstance);

			Height = Math.Min(850, Math.Max(150, control.Height));

			control.Saved += Save_Click;
			control.Canceled += Cancel_Click;

			RemoveEditControls();
			Controls.Add(control);
			control.AdjustLabels();
		}
		#endregion

		#region private methods


		private void RemoveEditControls()
		{
			// ToList snapshots the matches first, because removing items from Controls while
			// enumerating it directly would change the collection under the loop.
			foreach (ModelEditControl old in Controls.OfType<ModelEditControl>().ToList())
			{
				Controls.Remove(old);
				old.Dispose();
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			try
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
			catch (Exception exception)
			{
				CommonUtils.DisplayException(exception);
			}
		}

		private void Save_Click(object sender, EventArgs e)
		{
			try
			{
				// Save reports Yes rather than OK, so callers must check for DialogResult.Yes.
				DialogResult = DialogResult.Yes;
				Close();
			}
			catch (Exception exception)
			{
				CommonUtils.DisplayException(exception);
			}
		}
		#endregion
	}
}
