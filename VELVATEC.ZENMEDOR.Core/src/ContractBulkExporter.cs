/*
 * Writes a set of contracts to files, either straight into a chosen folder or into a temporary
 * staging folder that is then zipped into one archive at the export path. Export runs in four
 * phases: prepare the staging folder, write one file per contract while raising ProgressChanged,
 * zip, then delete the staging folder. Failures in the first three phases are wrapped in
 * CoreException, while failures during cleanup are only traced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using DALRINOR.Common.Extensions.PCL;
using ICSharpCode.SharpZipLib.Zip;

namespace VELVATEC.ZENMEDOR.Core
{
    public class ContractBulkExporter
    {
        private List<int> _ContractIDs;
        private string _ExportPath;
        private string _Extension;
        /// <summary>
        /// When false (the three-argument constructor's choice), _ExportPath is the zip file to
        /// create; when true, it is the folder the contract files are written into.
        /// </summary>
        private bool _Uncompressed;

        public event ProgressChangedEventHandler ProgressChanged;

        private void OnProgressChanged(int pct, string status)
        {
            // Copying the delegate to a local first means the null check and the call use the same
            // handler list even if a subscriber detaches between them.
            var prgHandler = ProgressChanged;
            if (prgHandler != null)
            {
                prgHandler(this, new ProgressChangedEventArgs(pct, status));
            }
        }

        public ContractBulkExporter(List<int> contractIDs, string exportPath, string extension, bool uncompressed)
        {
            _ContractIDs = contractIDs;
            _ExportPath = exportPath;
            _Extension = extension;
            _Uncompressed = uncompressed;
        }

        public ContractBulkExporter(List<int> contractIDs, string exportPath, string extension)
            : this(contractIDs, exportPath, extension, false)
        { }

        public void Export()
        {
            String saveFolder = _ExportPath;
            try
            {
                if (!_Uncompressed)
                {
                    saveFolder = Path.Combine(Path.GetTempPath(), "ZENMEDORBulkExport");
                    if (!Directory.Exists(saveFolder))
                    {
                        Directory.CreateDirectory(saveFolder);
                    }
                    // Every file already in the staging folder is deleted, so old files are not zipped
                    // with this export; the user's chosen folder in uncompressed mode is left as it is.
                    foreach (var file in Directory.GetFiles(saveFolder))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception setting up export folder for bulk export.", ex);
            }

            // Declared outside the loop so the catch below can name the contract ID that was being
            // processed when the failure happened.
            int contractID = 0;
            try
            {
                int cnt = 0;
                foreach (var id in _ContractIDs)
                {
                    cnt++;
                    contractID = id;
                    if (_Extension.EqualsIgnoreCase(ZENMEDORFileExtension.ZenmedorWebContract))
                    {
                        // Web contract files are the contract's DataSet serialized as XML and
                        // named from the ContractID value in the first row of its first table;
                        // other extensions go through Contract.Load and Contract.Export instead.
                        var contractDataSet = Contract.GetContractDataSet(contractID);

                        var contractNumber = contractDataSet.Tables[0].Rows[0]["ContractID"].ToString();
                        // The percentage uses integer division on the running count, so for 3
                        // contracts the reports are 33, 66 and 100; an empty list raises no
                        // progress and writes no files.
                        OnProgressChanged(cnt * 100 / _ContractIDs.Count, contractNumber);
                        var contractXML = contractDataSet.GetXml();

                        File.WriteAllText(Path.Combine(saveFolder, Contract.ExportContractFileName(contractNumber, ZENMEDORFileExtension.ZenmedorWebContract)), contractXML);
                    }
                    else
                    {
                        Contract contract = Contract.Load(id, true);
                        OnProgressChanged(cnt * 100 / _ContractIDs.Count, contract.ContractNumber);
                        contract.Export(Path.Combine(saveFolder, Contract.ExportContractFileName(contract.ContractNumber, _Extension)));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception loading/exporting contract id: " + contractID.ToString(), ex);
            }
            try
            {
                if (!_Uncompressed)
                {
                    var zip = new FastZip();
                    // Zips only the top-level files of the staging folder (no recursion, empty
                    // filter) into the file named by _ExportPath.
                    zip.CreateZip(_ExportPath, saveFolder, false, String.Empty);
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception zipping bulk export contracts.", ex);
            }
            try
            {
                if (!_Uncompressed)
                {
                    if (Directory.Exists(saveFolder))
                    {
                        foreach (var file in Directory.GetFiles(saveFolder))
                        {
                            File.Delete(file);
                        }
                        Directory.Delete(saveFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cleanup errors are traced and swallowed, so an archive that was already written
                // is not reported as a failed export.
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Cleaning up zip temp folder: " + ex.ToHumanReadableString(), typeof(ContractBulkExporter).Name);
            }
        }
    }
}
