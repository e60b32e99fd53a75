/*
 * Connects WinForms controls to model objects by property name. SetBinding adds a data binding
 * that writes each control change to the source at once. It also attaches one Validating check per
 * validation attribute on the bound property, and when the source raises PropertyChanged it copies
 * the model value back into the control until the control is disposed. SetClickCommandBinding
 * reads an ICommand from a named property, keeps Enabled in step with CanExecute and runs Execute
 * on Click. Exceptions inside these handlers go to CommonUtils.DisplayException instead of
 * escaping the event.
 */
using DALRINOR.Common.Utils;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;

namespace DALRINOR.Common.WinForms
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Sets up a control's data source to the supplied data using binding
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="controlPropertyName">The control's property name to set</param>
        /// <param name="dataSource">The data source</param>
        /// <param name="dataMember">The data member</param>
        public static void SetBinding(this Control control, string controlPropertyName, object dataSource , string dataMember)
        {
            // Formatting is off, and OnPropertyChanged pushes every change of the control property
            // to the source immediately rather than waiting for validation.
            var binding = new Binding(controlPropertyName, dataSource, dataMember, 
                false, DataSourceUpdateMode.OnPropertyChanged);

            control.DataBindings.Add(binding);

            var dataType = dataSource.GetType();
            // dataMember must name a property directly on the source's runtime type, since this
            // lookup takes no dotted path.
            var dataPropertyInfo = dataType.GetRuntimeProperty(dataMember);

            //Add model validation from the validation attributes of the bound property
            var vc = new ValidationContext(dataSource);
            // Each attribute, inherited ones included, gets its own handler. Each handler reads
            // the property's value when validation runs, so it checks what the binding has already
            // written.
            foreach (var va in dataPropertyInfo.GetCustomAttributes<ValidationAttribute>(true))
            {
                control.Validating += (sender, args) =>
                {
                    try
                    {
                        var vr = va.GetValidationResult(dataPropertyInfo.GetValue(dataSource), vc);
                        if (ValidationResult.Success != vr)
                        {
                            // Cancelling keeps focus in the control until the value passes. Every
                            // failing attribute shows its own message box.
                            args.Cancel = true;
                            MessageBox.Show(Form.ActiveForm, vr.ErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonUtils.DisplayException(ex);
                    }
                };
            }

            //Add PropertyChanged sync so long as their model is a INotifyPropertyChanged
            var propChangeObject = dataSource as INotifyPropertyChanged;
            if (propChangeObject != null)
            {
                PropertyChangedEventHandler propChanged = (sender, args) =>
                {
                    try
                    {
                        // Only a change to the bound property is copied. A null or empty
                        // PropertyName, which some sources raise for all properties, does not
                        // match and refreshes nothing.
                        if (args.PropertyName == dataPropertyInfo.Name)
                        {
                            var controlPropertyInfo = control.GetType().GetRuntimeProperty(controlPropertyName);
                            var value = dataPropertyInfo.GetValue(propChangeObject);
                            if (controlPropertyInfo.GetValue(control) != value)
                            {
                                controlPropertyInfo.SetValue(control, value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonUtils.DisplayException(ex);
                    }
                };

                propChangeObject.PropertyChanged += propChanged;

                // Removing the handler on disposal stops a longer-lived source from holding the
                // control and writing to it afterwards.
                control.Disposed += (sender, args) =>
                {
                    try
                    {
                        propChangeObject.PropertyChanged -= propChanged;
                    }
                    catch (Exception ex)
                    {
                        CommonUtils.DisplayException(ex);
                    }
                };
            }
        }

        /// <summary>
        /// Binds a control's click and enabled state to a command on the data source
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="dataSource">The data source</param>
        /// <param name="dataMember">The data member holding the command</param>
        public static void SetClickCommandBinding(this Control control, object dataSource, string dataMember)
        {
            var propertyInfo = dataSource.GetType().GetRuntimeProperty(dataMember);
            // The property must hold an ICommand or the cast throws. The instance is read once, so
            // replacing the property later is not followed.
            var command = (ICommand)propertyInfo.GetValue(dataSource);

            // Set the control enabled based on the command CanExecute
            EventHandler canExecuteChanged = (sender, args) =>
            {
                try
                {
                    control.Enabled = command.CanExecute(null);
                }
                catch (Exception ex)
                {
                    CommonUtils.DisplayException(ex);
                }
            };
            
            command.CanExecuteChanged += canExecuteChanged;
            // Running the handler once sets Enabled from the current CanExecute before any change
            // event arrives.
            canExecuteChanged(command, EventArgs.Empty);
            control.Disposed += (sender, args) =>
            {
                try
                {
                    command.CanExecuteChanged -= canExecuteChanged;

                }
                catch (Exception ex)
                {
                    CommonUtils.DisplayException(ex);
                }
            };

            EventHandler eventHandler = (s, a) =>
            {
                try
                {
                    // Both CanExecute and Execute receive null as their parameter.
                    command.Execute(null);
                }
                catch (Exception ex)
                {
                    CommonUtils.DisplayException(ex);
                }
            };

            control.Click += eventHandler;
        }
    }
}
