/*
 * Drives the main window. It loads the saved tool and source folders, probes for the Visual Studio
 * tools, the source version, model URLs, NodeJS, CUDA, Python and Conda, and exposes commands to
 * choose folders, build a release, push it to the version server and open training. Building
 * validates the inputs, rewrites the version in source, builds the solution, zips the output and
 * records the zip path in _releaseFilePath for a later push. The Is... flags are switched around
 * these steps to disable and re-enable the UI. All messages go through AddLog, which posts to the
 * window's dispatcher, so background callbacks can log.
 */
using JP_LPR_Server.Base;
using JP_LPR_Server.Helpers;
using JP_LPR_Server.Models;
using JP_LPR_Server.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;

namespace JP_LPR_Server.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Each backing field here pairs with a public property whose setter stores the value and
        /// raises a change notification under the property's name.
        /// </summary>
        private string _visualStudioCommonToolsFolder = "";
        private string _jpLPRServerFolder = "";
        private string _jpLPRServerVersion = "";
        private string _provinceModelUrl = "";
        private string _hiraganaModelUrl = "";
        private string _numberModelUrl = "";

        /// <summary>
        /// The build and push handlers switch these state flags; the train flag starts false, and
        /// the constructor sets it only after every startup probe passes.
        /// </summary>
        private bool _isBuilding = false;
        private bool _isBuilded = false;
        private bool _isEnablePushToVersionButton = false;
        private bool _isPushingToVersion = false;
        private bool _isEnableBuildButton = true;
        private bool _isEnableInfo = true;
        private bool _isEnableTrainButton = false;

        public MyICommand<object> OnChooseFolderClick { get; private set; }
        public MyICommand OnBuildClick { get; private set; }
        public MyICommand OnPushToVersionClick { get; private set; }
        public MyICommand<string> OnTrainClick { get; private set; }

        /// <summary>
        /// Supplies the dispatcher that AddLog posts to, and is passed to the training and push
        /// dialogs.
        /// </summary>
        public MainWindow MainWind { get; set; }

        public string VisualStudioCommonToolsFolder
        {
            get
            {
                return _visualStudioCommonToolsFolder;
            }
            set
            {
                _visualStudioCommonToolsFolder = value;
                OnPropertyChanged("VisualStudioCommonToolsFolder");
            }
        }

        public string JPLPRServerFolder
        {
            get
            {
                return _jpLPRServerFolder;
            }
            set
            {
                _jpLPRServerFolder = value;
                OnPropertyChanged("JPLPRServerFolder");
            }
        }

        public string JPLPRServerVersion
        {
            get
            {
                return _jpLPRServerVersion;
            }
            set
            {
                _jpLPRServerVersion = value;
                OnPropertyChanged("JPLPRServerVersion");
            }
        }

        public string ProvinceModelUrl
        {
            get
            {
                return _provinceModelUrl;
            }
            set
            {
                _provinceModelUrl = value;
                OnPropertyChanged("ProvinceModelUrl");
            }
        }

        public string HiraganaModelUrl
        {
            get
            {
                return _hiraganaModelUrl;
            }
            set
            {
                _hiraganaModelUrl = value;
                OnPropertyChanged("HiraganaModelUrl");
            }
        }

        public string NumberModelUrl
        {
            get
            {
                return _numberModelUrl;
            }
            set
            {
                _numberModelUrl = value;
                OnPropertyChanged("NumberModelUrl");
            }
        }

        //STATUS
        public bool IsBuilding
        {
            get
            {
                return _isBuilding;
            }
            set
            {
                _isBuilding = value;
                OnPropertyChanged("IsBuilding");
            }
        }

        public bool IsBuilded
        {
            get
            {
                return _isBuilded;
            }
            set
            {
                _isBuilded = value;
                OnPropertyChanged("IsBuilded");
            }
        }

        public bool IsEnableBuildButton
        {
            get
            {
                return _isEnableBuildButton;
            }
            set
            {
                _isEnableBuildButton = value;
                OnPropertyChanged("IsEnableBuildButton");
            }
        }

        public bool IsEnablePushToVersionButton
        {
            get
            {
                return _isEnablePushToVersionButton;
            }
            set
            {
                _isEnablePushToVersionButton = value;
                OnPropertyChanged("IsEnablePushToVersionButton");
            }
        }

        public bool IsPushingToVersion
        {
            get
            {
                return _isPushingToVersion;
            }
            set
            {
                _isPushingToVersion = value;
                OnPropertyChanged("IsPushingToVersion");
            }
        }

        public bool IsEnableInfo
        {
            get
            {
                return _isEnableInfo;
            }
            set
            {
                _isEnableInfo = value;
                OnPropertyChanged("IsEnableInfo");
            }
        }

        public bool IsEnableTrainButton
        {
            get
            {
                return _isEnableTrainButton;
            }
            set
            {
                _isEnableTrainButton = value;
                OnPropertyChanged("IsEnableTrainButton");
            }
        }

        //LOG
        private ObservableCollection<LogItem> _logs = new ObservableCollection<LogItem>();
        public ObservableCollection<LogItem> Logs
        {
            get
            {
                return _logs;
            }
            set
            {
                _logs = value;
                OnPropertyChanged("Logs");
            }
        }

        /// <summary>
        /// Path of the last zip a build produced; it is written only after the zip step succeeds
        /// and read when pushing.
        /// </summary>
        private string _releaseFilePath = "";

        public MainViewModel(MainWindow mainWindow)
        {
            try
            {
                // This is assigned first because AddLog, used by the probes and the catch below,
                // needs its Dispatcher.
                MainWind = mainWindow;

                // Command parameters pick the target: the folder command gets the name of the
                // folder property, and the train command gets the model type text.
                OnChooseFolderClick = new MyICommand<object>(ChooseFolderHandler);
                OnBuildClick = new MyICommand(BuildSolutionHandler);
                OnPushToVersionClick = new MyICommand(PushToVersionHandler);
                OnTrainClick = new MyICommand<string>(TrainHandler);

                //FOLDER
                VisualStudioCommonToolsFolder = LocalStorage.VisualStudioCommonToolsFolder;
                // Saved folders are loaded before the probes, because the version and URL lookups
                // read JPLPRServerFolder and the tools probe is skipped when a folder is already
                // stored.
                JPLPRServerFolder = LocalStorage.JPLPRServerFolder;

                // The probes run in order. The NodeJS, CUDA, Python and Conda probes each throw an
                // empty-message exception when the tool is missing, and the URL lookup throws when
                // Global.cs is absent. The first throw skips every later probe, the dataset
                // extraction and the enabling of the train button.
                AutoGetVisualStudioCommonToolsFolder();
                AutoGetJPLPRServerVersion();
                AutoGetModelUrl();
                AutoGetNodeJSVersion();
                AutoGetCudaVersion();
                AutoGetPythonVersion();
                AutoGetCondaVersion();
                // This is not awaited: the extraction runs on a worker thread while the
                // constructor carries on, so the train button may be enabled before it finishes.
                AutoDownloadDataSet();

                IsEnableTrainButton = true;
            }
            catch (Exception ex)
            {
                // Empty messages come from the tool probes, which have already logged an entry
                // with an install link, so only other failures are logged here.
                if (ex.Message != "")
                {
                    AddLog(LogItem.Error(ex.Message));
                }
            }
        }

        public void AddLog(LogItem log)
        {
            if (log == null) return;

            // BeginInvoke queues the change on the UI thread and returns without waiting, so calls
            // from worker threads never touch the collection directly.
            MainWind.Dispatcher.BeginInvoke(new Action(() =>
            {
                // When a new entry arrives with more than 600 entries, the oldest 200 are dropped
                // first. Starting from 601 entries, 200 are removed to leave 401, and the add
                // makes 402.
                if (Logs.Count > 600)
                {
                    for (int i = 0; i < 200; i++)
                    {
                        Logs.RemoveAt(0);
                    }
                }
                Logs.Add(log);
            }));
        }

        private void AutoGetNodeJSVersion()
        {
            // A null result means NodeJS is absent; the empty-message exception then stops the
            // remaining probes without a second log entry.
            string nodeVersion = MyLabelHelper.GetNodeJSVersion();
            if (nodeVersion == null)
            {
                AddLog(LogItem.ErrorLink("App requires NodeJS for train new model. Install NodeJS at", "https://nodejs.org"));
                throw new Exception("");
            }
            else
            {
                AddLog(LogItem.Info("NodeJS Version: " + nodeVersion));
            }
        }

        private async void AutoDownloadDataSet()
        {
            await Task.Run(() =>
            {
                MyLabelHelper.ExtractMyLabel((msg) =>
                {
                    AddLog(LogItem.Normal(msg));
                });
            });
        }

        private void AutoGetCudaVersion()
        {
            string cudaVersion = CudaHelper.GetCudaVersion();
            if (cudaVersion == null)
            {
                AddLog(LogItem.ErrorLink("App requires CUDA for train new model. Install CUDA at", "https://docs.nvidia.com/cuda/cuda-installation-guide-microsoft-windows/index.html"));
                throw new Exception("");
            }
            else
            {
                AddLog(LogItem.Info(cudaVersion));
            }
        }

        private void AutoGetPythonVersion()
        {
            // PythonHelper returns null both when python cannot start and when it writes anything
            // to standard error.
            string pythonVersion = PythonHelper.GetPythonVersion();
            if (pythonVersion == null)
            {
                AddLog(LogItem.ErrorLink("App requires Python for train new model. Install Python at", "https://www.python.org/downloads/"));
                throw new Exception("");
            }
            else
            {
                AddLog(LogItem.Info(pythonVersion));
            }
        }

        private void AutoGetCondaVersion()
        {
            string condaVersion = PythonHelper.GetCondaVersion();
            if (condaVersion == null)
            {
                AddLog(LogItem.ErrorLink("App requires Conda for train new model. Install Conda at", "https://conda.io"));
                throw new Exception("");
            }
            else
            {
                AddLog(LogItem.Info(condaVersion));
            }
        }

        /// <summary>
        /// Auto fill JP LPR Server Version from JP LPR Folder
        /// </summary>
        private void AutoGetJPLPRServerVersion()
        {
            // With no folder saved there is nothing to read, so the version is left as it is.
            if (string.IsNullOrEmpty(JPLPRServerFolder))
            {
                return;
            }

            try
            {
                JPLPRServerVersion = JPLPRServerHelper.GetJPLPRServerVersion(JPLPRServerFolder);
                AddLog(LogItem.Info("JP LPR Server version: " + JPLPRServerVersion));
            }
            catch (Exception ex)
            {
                AddLog(LogItem.Error(ex.Message));
                // Clearing the version means a later build fails version validation, since an
                // empty string does not split into four parts, instead of using a stale number.
                JPLPRServerVersion = string.Empty;
            }
        }

        private void AutoGetModelUrl()
        {
            if (string.IsNullOrEmpty(JPLPRServerFolder))
            {
                return;
            }

            // This call is not guarded: a missing Global.cs throws to the caller, and in the
            // constructor that is logged and ends the remaining probes.
            Tuple<string, string, string> urls = JPLPRServerHelper.GetModelUrl(JPLPRServerFolder);
            ProvinceModelUrl = urls.Item1;
            HiraganaModelUrl = urls.Item2;
            NumberModelUrl = urls.Item3;
        }

        private void AutoGetVisualStudioCommonToolsFolder()
        {
            // Runs only when no folder is stored. A found folder is saved so later starts skip the
            // search, and any failure leaves the field empty without a log entry.
            if (!string.IsNullOrEmpty(VisualStudioCommonToolsFolder))
            {
                return;
            }

            try
            {
                VisualStudioCommonToolsFolder = VisualStudioHelper.GetVisualStudioCommonToolsFolder();
                LocalStorage.VisualStudioCommonToolsFolder = VisualStudioCommonToolsFolder;
                AddLog(LogItem.Info("Visual Studio Common Tools Folder: " + VisualStudioCommonToolsFolder));
            }
            catch
            {
            }
        }

        private async void BuildSolutionHandler()
        {
            // The save dialog comes first, so cancelling leaves every flag and the source
            // untouched; the default file name includes the current version.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = "JP_LPR_Server_" + JPLPRServerVersion + ".zip";
            dialog.Filter = "Zip files (*.zip)|*.zip";
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // These checks run before any flag changes, so a failure only logs and re-enables
                // buttons that are already enabled, and the push button keeps its state.
                JPLPRServerHelper.CheckJPLPRServerPath(JPLPRServerFolder);
                JPLPRServerHelper.CheckJPLPRServerVersion(JPLPRServerVersion);
                JPLPRServerHelper.CheckJPLPRServerProjectIsOpen();

                IsEnableBuildButton = false;
                IsEnableInfo = false;
                // Push stays off and IsBuilded stays false until this build's zip exists, so a
                // failed build leaves the push button disabled.
                IsEnablePushToVersionButton = false;
                IsBuilded = false;
                IsBuilding = true;

                AddLog(LogItem.Info("Update JP LPR Server version to " + JPLPRServerVersion));
                // The version is written into AssemblyInfo.cs before building so the binaries
                // carry it; the edit stays on disk even if the build fails later.
                JPLPRServerHelper.UpdateJPLPRServerVersion(JPLPRServerFolder, JPLPRServerVersion);

                string solution = JPLPRServerHelper.GetJPLPRServerSolution(JPLPRServerFolder);
                AddLog(LogItem.Info("Build " + solution));
                // Each message the build helper passes to the callback is logged as a normal
                // entry; awaiting keeps the UI thread free while the build runs.
                await VisualStudioHelper.BuildSolutionAsync(VisualStudioCommonToolsFolder, solution, (msg) =>
                {
                    AddLog(LogItem.Normal(msg));
                });

                AddLog(LogItem.Info("Create release file " + dialog.FileName));
                await JPLPRServerHelper.CreateReleaseFileAsync(dialog.FileName, JPLPRServerFolder);
                // Set only after the zip completes, so a failed zip step keeps the previous path.
                _releaseFilePath = dialog.FileName;

                AddLog(LogItem.Info("Build completed: " + _releaseFilePath));
                IsBuilded = true;
                IsEnablePushToVersionButton = true;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    AddLog(LogItem.Error(ex.Message));
                }
            }

            // This runs after both success and failure, since the catch does not rethrow; the push
            // button is left as the try block set it.
            IsBuilding = false;
            IsEnableBuildButton = true;
            IsEnableInfo = true;
        }

        private async void PushToVersionHandler()
        {
            // The button stays disabled for the whole push, including while the push dialog is
            // open.
            IsEnablePushToVersionButton = false;
            IsPushingToVersion = true;

            try
            {
                // A missing VersionServerUrl key yields null here, and that null is passed to the
                // helpers as it is.
                string serverUrl = ConfigurationManager.AppSettings["VersionServerUrl"];
                AddLog(LogItem.Info("Get groups from " + serverUrl));
                List<GroupModel> groups = await VersionServerHelper.GetGroupsAsync(serverUrl);

                VersionModel versionModel = new VersionModel(JPLPRServerVersion);
                versionModel.local_file_path = _releaseFilePath;
                // The dialog edits this same instance, and null means it was closed without
                // confirming.
                versionModel = EnterPushToVersionInfo(versionModel, groups);
                if (versionModel == null)
                {
                    AddLog(LogItem.Normal("Push to version cancelled"));
                }
                else
                {
                    AddLog(LogItem.Info("Upload " + versionModel.local_file_path));
                    // The server's returned path is stored before pushing; local_file_path is
                    // JsonIgnore, so only this server path is sent with the record.
                    versionModel.file_path = await VersionServerHelper.UploadFileAsync(serverUrl, versionModel.local_file_path);

                    AddLog(LogItem.Info("Push version " + versionModel.version));
                    VersionModel pushed = await VersionServerHelper.PushVersionAsync(serverUrl, versionModel);
                    AddLog(LogItem.Info("Pushed version " + pushed.version + " with id " + pushed.id));
                }
            }
            catch (Exception ex)
            {
                AddLog(LogItem.Error(ex.Message));
            }

            IsPushingToVersion = false;
            // Re-enabled after success, failure or cancel, so the same zip can be pushed again.
            IsEnablePushToVersionButton = true;
        }

        private void TrainHandler(string type)
        {
            // Any text other than Hiragana or Number, including null, falls back to the province
            // model.
            TrainModelTypeEnum trainModelType = TrainModelTypeEnum.PROVINCE;
            if (type == "Hiragana")
            {
                trainModelType = TrainModelTypeEnum.HIRAGANA;
            }
            else if (type == "Number")
            {
                trainModelType = TrainModelTypeEnum.NUMBER;
            }

            TrainModelViewModel vm = new TrainModelViewModel(trainModelType);
            TrainModelWindow window = new TrainModelWindow(vm, MainWind);
            // ShowDialog blocks this handler until the training window closes.
            window.ShowDialog();
        }

        private void ChooseFolderHandler(object type)
        {
            // Parameters other than the two names handled here are ignored, and an empty selection
            // from a cancelled dialog changes nothing and logs nothing.
            if (type.ToString() == "VisualStudioCommonToolsFolder")
            {
                string selectedFolder = FolderBrowserHelper.OpenFolderDialog(VisualStudioCommonToolsFolder);
                if (!string.IsNullOrEmpty(selectedFolder) && VisualStudioHelper.IsValidVisualStudioCommonToolsFolder(selectedFolder))
                {
                    VisualStudioCommonToolsFolder = selectedFolder;
                    // Valid folders are also saved to LocalStorage so the next start loads them.
                    LocalStorage.VisualStudioCommonToolsFolder = VisualStudioCommonToolsFolder;
                }
                else if (!string.IsNullOrEmpty(selectedFolder) && !VisualStudioHelper.IsValidVisualStudioCommonToolsFolder(selectedFolder))
                {
                    AddLog(LogItem.Error("Invalid Visual Studio Common Tools Folder: " + selectedFolder));
                }
            }
            else if (type.ToString() == "JPLPRServerFolder")
            {
                string selectedFolder = FolderBrowserHelper.OpenFolderDialog(JPLPRServerFolder);
                if (!string.IsNullOrEmpty(selectedFolder) && JPLPRServerHelper.IsValidJPLPRServerFolder(selectedFolder))
                {
                    JPLPRServerFolder = selectedFolder;
                    LocalStorage.JPLPRServerFolder = JPLPRServerFolder;
                    // A newly chosen server folder re-reads its version and model URLs so the
                    // fields match it.
                    AutoGetJPLPRServerVersion();
                    AutoGetModelUrl();
                }
                else if (!string.IsNullOrEmpty(selectedFolder) && !JPLPRServerHelper.IsValidJPLPRServerFolder(selectedFolder))
                {
                    AddLog(LogItem.Error("Invalid JP LPR Server Folder: " + selectedFolder));
                }
            }
        }

        private VersionModel EnterPushToVersionInfo(VersionModel curVersionModel, List<GroupModel> groups)
        {
            // SetGroups puts a placeholder at the front of the fetched list, and that list reaches
            // the dialog through the model.
            curVersionModel.SetGroups(groups);
            PushToVersionWindow window = new PushToVersionWindow(curVersionModel, MainWind);
            // ShowDialog returns bool?; only true counts, so false and null both mean cancelled.
            if (window.ShowDialog() == true)
            {
                return curVersionModel;
            }

            return null;
        }
    }
}
