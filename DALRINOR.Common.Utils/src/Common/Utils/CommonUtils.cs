/*
 * Shows exceptions to the user and reports a few facts about the Windows machine. The nested
 * static class queries WMI once, when it is first used, for the OS caption, the logical processor
 * count and the physical memory. DisplayException traces every exception in the inner-exception
 * chain and copies its text to the clipboard on an STA thread. It then shows an
 * ExceptionMessageBox on the hosting form's UI thread, and can exit the application. If showing
 * the box throws, plain message boxes report both errors. Initialize hands the lazily created
 * Instance to PortableUtils, and the interface members that take an object form check it is a Form
 * before calling the static overloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management; // Requires System.Management reference
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using Microsoft.SqlServer.MessageBox;


namespace DALRINOR.Common.Utils
{
    public class CommonUtils : ICommonUtils
    {
        public static class WindowsInformation
        {
            /// <summary>
            /// Each getter returns this when WMI gives nothing usable or throws, so the three
            /// properties are never null once initialized.
            /// </summary>
            const string UNKNOWN = "{unknown}";

            public static string FriendlyWindowsName { get; private set; }
            public static string NumberOfProcessors { get; private set; }
            public static string TotalRAM { get; private set; }


            /// <summary>
            /// Runs once, on first access to any member, so that first access pays for all three
            /// WMI queries.
            /// </summary>
            static WindowsInformation()
            {
                FriendlyWindowsName = GetFriendlyWindowsName();
                NumberOfProcessors = GetNumberOfProcessors();
                TotalRAM = GetTotalRAM();
            }

            private static string GetFriendlyWindowsName()
            {
                try
                {
                    object caption = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem")
                        .Get()
                        .OfType<ManagementObject>()
                        .Select(x => x.GetPropertyValue("Caption"))
                        .FirstOrDefault();

                    if (caption.ToSafeString().IsNullOrEmpty())
                    {
                        return UNKNOWN;
                    }

                    // For example, caption "Microsoft Windows 10 Pro" on a 64-bit OS becomes
                    // "Windows 10 Pro (64-bit)" once the next line strips "Microsoft ".
                    caption = caption.ToString() + (Environment.Is64BitOperatingSystem ? " (64" : " (32") + "-bit)";
                    return caption.ToString().Replace("Microsoft ", string.Empty);
                }
                catch
                {
                    return UNKNOWN;
                }
            }

            private static string GetNumberOfProcessors()
            {
                try
                {
                    object processors = new ManagementObjectSearcher("SELECT NumberOfLogicalProcessors FROM Win32_ComputerSystem")
                        .Get()
                        .OfType<ManagementObject>()
                        .Select(x => x.GetPropertyValue("NumberOfLogicalProcessors"))
                        .FirstOrDefault();

                    int processorCount = 0;
                    // A value that does not parse as an int yields UNKNOWN, and a parsed count
                    // such as 8 is returned as "8".
                    if (!int.TryParse(processors.ToSafeString(), out processorCount))
                    {
                        return UNKNOWN;
                    }

                    return processorCount.ToString();
                }
                catch
                {
                    return UNKNOWN;
                }
            }

            private static string GetTotalRAM()
            {
                try
                {
                    object ram = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem")
                        .Get()
                        .OfType<ManagementObject>()
                        .Select(x => x.GetPropertyValue("TotalPhysicalMemory"))
                        .FirstOrDefault();

                    long bytes = 0;
                    // The property is a byte count, and only a value that parses as a long reaches
                    // ToFileSizeString for display.
                    if (!long.TryParse(ram.ToSafeString(), out bytes))
                    {
                        return UNKNOWN;
                    }

                    return bytes.ToFileSizeString();
                }
                catch
                {
                    return UNKNOWN;
                }
            }
        }


        static CommonUtils()
        {
        }

        /// <summary>
        /// Private, so instances come only through Instance.
        /// </summary>
        private CommonUtils() //Singleton
        {
        }


        private static CommonUtils _Instance;
        /// <summary>
        /// Created on the first read and then reused by every later read.
        /// </summary>
        public static CommonUtils Instance
        {
            get
            {
                if (_Instance != null)
                    return _Instance;

                _Instance = new CommonUtils();
                return _Instance;
            }
        }


        #region ICommonUtils implementation - 

        /// <summary>
        /// A null or disposed hostingForm leaves the box without an owner. With dieHard set, the
        /// application exits after the box has been shown.
        /// </summary>
        public static void DisplayException(Exception ex, Form hostingForm, bool dieHard, string msg = "")
        {
            // Besides building the text, each call replaces the clipboard contents, so after a
            // chain is walked the clipboard holds the innermost exception.
            Func<string, Exception, string> buildExceptionString = (pretext, exc) =>
            {
                string s = pretext +
                    Environment.NewLine +
                    "Type: " + exc.GetType().Name + Environment.NewLine +
                    "Description: " + exc.Message + Environment.NewLine +
                    "Stack: " + (exc.StackTrace.IsNullOrEmpty() ? "Empty" : Environment.NewLine + exc.StackTrace);

                //Copy error to the clipboard.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        Clipboard.SetText(s);
                    }
                    catch (Exception) { } //Don't worry about failures. //This shouldn't fail, since we're using STA
                });
                // The clipboard needs an STA thread. Join blocks until the copy has finished, and
                // any failure here is ignored so that reporting carries on.
                try
                {
                    //Set thread to STA. This is required for Clipboard data exchange.
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                    t.Join(); //This is required, or the Clipboard.SetText will fail
                }
                catch (Exception) { } //Don't worry about failures. //This shouldn't fail, since we're using STA

                return s;
            };

            Action<string, Exception, bool> debugAndShow = (pretext, exc, doMsgBox) =>
            {
                // Appended to pretext, so "Error 1." gives "Error 1.0" for the outer exception and
                // "Error 1.1" for its first inner one.
                int recursionNumber = 0;

                //Go down the recursion chain until there are no more inner exceptions.
                while (exc != null)
                {
                    string exceptionString = "--------------------------------------------------" + Environment.NewLine;
                    exceptionString += buildExceptionString(pretext + recursionNumber, exc);

                    Trace.WriteLine(Environment.NewLine + exceptionString, typeof(CommonUtils).Name);

                    // Only the fallback path passes true, which shows one box for each exception
                    // in the chain.
                    if (doMsgBox)
                    {
                        MessageBox.Show(null, exceptionString, "An Exception has occurred:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    exc = exc.InnerException;
                    recursionNumber++;
                }
            };

            //Show a message box indicating whatever went wrong.
            try
            {
                //Try to debug and show the original exception (which should be the reason this method was called at all).
                debugAndShow("Error 1.", ex, false);

                //Now show the ExceptionMessageBox.
                ExceptionMessageBox boxen = new ExceptionMessageBox(ex);
                // A disposed form cannot own the dialog, so it is shown without an owner instead.
                if (hostingForm != null && !hostingForm.IsDisposed)
                {
                    // Synchronous, so an off-thread caller waits until the delegate has run before
                    // dieHard is checked.
                    DoOnUIThread(hostingForm, () =>
                    {
                        boxen.Show(hostingForm);
                    }, true);
                }
                else
                {
                    boxen.Show(null);
                }

                if (dieHard)
                    Application.Exit();
            }
            catch (Exception ex2)
            {
                // Reached when tracing or showing the ExceptionMessageBox threw; the text below is
                // the first thing shown.
                string title = "A primary and secondary error has occured.\r\n\r\n" +
                    "The application is having difficulty showing you details of this error.\r\n" +
                    "This is a final attempt to show you the details of both errors.\r\n" +
                    "(Copy/paste the following messages into an email for technical support by pressing CTRL+C.)";

                Trace.WriteLine(title, typeof(CommonUtils).Name);

                MessageBox.Show(null, title, "An Exception has occurred:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                //Now try to debug and show the second, and then the first, exception. If there are any others, they will be debugged.
                debugAndShow("Error 2.", ex2, true);
                debugAndShow("Error 1.", ex, true);
            }
        }

        public static void DisplayException(Exception ex)
        {
            DisplayException(ex, null, false, "");
        }

        public static void DisplayException(Exception ex, Form hostingForm)
        {
            DisplayException(ex, hostingForm, false, "");
        }

        /// <summary>
        /// Keeps only drives whose type is CDRom, and gives an empty list when there are none.
        /// </summary>
        public static List<DriveInfo> GetCDDriveList()
        {
            return DriveInfo.GetDrives().Where((drive) => drive.DriveType == DriveType.CDRom).ToList();
        }

        public static void Initialize()
        {
            // Exceptions shown through PortableUtils (the parts without WinForms) use this dialog.
            PortableUtils.CommonUtils = Instance;
        }

        /// <summary>
        /// A null form also fails the `as` cast. In that case the original exception is wrapped as
        /// the inner exception of a new one and shown without an owner.
        /// </summary>
        void ICommonUtils.DisplayException(Exception ex, object form)
        {
            Form aForm = form as Form;

            if (aForm == null)
            {
                DisplayException(new Exception("DisplayException was given an object that was not a System.Windows.Forms.Form.", ex));
                return;
            }

            DisplayException(ex, aForm);
        }

        /// <summary>
        /// Same form check as the two-argument member; only a real Form passes dieHard through.
        /// </summary>
        void ICommonUtils.DisplayException(Exception ex, object form, bool dieHard)
        {
            Form aForm = form as Form;

            if (aForm == null)
            {
                DisplayException(new Exception("DisplayException was given an object that was not a System.Windows.Forms.Form.", ex));
                return;
            }

            DisplayException(ex, aForm, dieHard, "");
        }

        /// <summary>
        /// Instance method, so callers holding the interface can ask for an application exit; no
        /// owning form is used.
        /// </summary>
        public void DisplayException(Exception ex, bool failHard, string msg)
        {
            DisplayException(ex, null, failHard, msg);
        }

        void ICommonUtils.DisplayException(Exception ex)
        {
            DisplayException(ex);
        }

        /// <summary>
        /// Does nothing for a null, disposed or disposing form. On the UI thread the delegate runs
        /// directly; otherwise Invoke waits for it and BeginInvoke only queues it.
        /// </summary>
        private static void DoOnUIThread(Form hostingForm, MethodInvoker d, bool runSynchronously = false)
        {
            if (hostingForm == null || hostingForm.IsDisposed || hostingForm.Disposing)
                return;

            if (hostingForm.InvokeRequired)
            {
                if (runSynchronously)
                    hostingForm.Invoke(d);
                else
                    hostingForm.BeginInvoke(d);
            }
            else
            {
                d();
            }
        }

        #endregion //ICommonUtils implementation
    }
}
