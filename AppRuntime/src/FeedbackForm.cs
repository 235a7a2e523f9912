/*
 * Hosts the log-report page in a browser form and carries out its requests. The page calls into
 * ProcessJSCall, which dispatches by method name to collect, save, send, abort or reset. Results
 * go back through ProcessJSCallback, mostly marshalled onto the UI thread by FormInvoker.
 * Collection runs through a LogCollector over a temp-path file cache, whose events report stored
 * files, login state and status to the page. Sending runs on a BackgroundWorker that zips the
 * collected files and submits them with the stored email and description, while a four-second
 * timer raises the page's busy indicator if work runs long. Initialize builds these objects,
 * Cleanup tears them down and ResetSessionCore rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using XSplit.ControlLibrary;
using XSplitLogReporter.XbsControllerService;
using Timer = System.Timers.Timer;

namespace App.Runtime
{
    internal sealed class FeedbackForm : BrowserForm
    {
        private FileCache fileCache;
        private LogCollector collector;
        private BackgroundWorker worker;
        private SaveFileDialog saveDialog;
        private UserDataEventArgs userData;
        private String email;
        private String bugDescription;

        // Submit send count
        private int sendCount = 0;
        /// <summary>
        /// Limit for CanRetry. sendCount rises at the start of each background send, so after two
        /// sends CanRetry reads 2 &lt; 2, which is false.
        /// </summary>
        private readonly int maxSendCount = 2;
        /// <summary>
        /// One-shot timer (4000 ms) started with collection or sending. Its handler re-arms it
        /// while either is still running.
        /// </summary>
        private Timer busyTimer;
        /// <summary>
        /// Holds the client of the send in progress so that AbortSending, called from the page, can
        /// abort it. It is null when no send is running.
        /// </summary>
        private XbsControllerPortTypeClient xbsService;

        #region Accessors
        /// <summary>
        /// Takes a fresh snapshot from the collector's cache on every read, so archives and opened
        /// files reflect the files collected so far.
        /// </summary>
        private IDictionary<String, String> Files
        {
            get
            {
                return collector.GetFileCache().Snapshot();
            }
        }

        /// <summary>
        /// Created on first use, with its handlers attached once. Later reads return the same
        /// worker, so IsBusy reflects the one send that may be running.
        /// </summary>
        private BackgroundWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = new BackgroundWorker();
                    worker.DoWork += OnWorkerDoWork;
                    worker.RunWorkerCompleted += OnWorkerCompleted;
                }
                return worker;
            }
        }

        /// <summary>
        /// Built on first use. RestoreDirectory puts the process's current directory back after the
        /// dialog closes.
        /// </summary>
        private SaveFileDialog SaveDialog
        {
            get
            {
                if (saveDialog == null)
                {
                    saveDialog = new SaveFileDialog();
                    saveDialog.DefaultExt = StringTable.GetString(647);
                    saveDialog.Filter = StringTable.GetString(654);
                    saveDialog.RestoreDirectory = true;
                    saveDialog.Title = StringTable.GetString(683);
                }
                return saveDialog;
            }
        }

        /// <summary>
        /// Latest user data from the session's UserChanged event. It is read for the default file
        /// name and the send's endpoint hash, and Cleanup clears it.
        /// </summary>
        private UserDataEventArgs UserData
        {
            get
            {
                return userData;
            }
            set
            {
                userData = value;
            }
        }

        /// <summary>
        /// Set from the page's email call or from UserChanged, whichever came last, and sent with
        /// the log.
        /// </summary>
        private String Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
            }
        }

        private String BugDescription
        {
            get
            {
                return bugDescription;
            }
            set
            {
                bugDescription = value;
            }
        }

        private Boolean CanRetry
        {
            get
            {
                return sendCount < maxSendCount;
            }
        }

        public XbsControllerPortTypeClient XbsService
        {
            get
            {
                return xbsService;
            }
            set
            {
                xbsService = value;
            }
        }
        #endregion Accessors

        /// <summary>
        /// SynchronizingObject makes Elapsed run on this form's thread, and AutoReset false makes
        /// each Start fire only once.
        /// </summary>
        public FeedbackForm() : base(StringTable.GetString(1357))
        {
            base.Icon = Resources.AppIcon;

            busyTimer = new Timer(4000) { AutoReset = false, SynchronizingObject = this };
            busyTimer.Elapsed += OnBusyTimerElapsed;

            Initialize();
        }

        /// <summary>
        /// Builds a fresh cache and collector, subscribes the form to their events and to the
        /// collector's session, and resets sendCount. Runs from the constructor and again from
        /// ResetSessionCore after Cleanup, so each session gets new objects.
        /// </summary>
        private void Initialize()
        {
            sendCount = 0;

            fileCache = new TempPathResolver();
            fileCache.Stored += OnFileStored;

            fileCache.Enabled = true;

            collector = new LogCollector(fileCache);
            collector.Connected += OnConnected;
            collector.Disconnected += OnDisconnected;
            collector.Opened += OnCollectorOpened;
            collector.Closed += OnCollectorClosed;
            collector.FileCollected += OnFileCollected;

            ISyncSession session;

            session = collector.Session;
            session.SyncCompleted += OnSyncCompleted;
            session.HostStarted += OnHostStarted;
            session.UserChanged += OnUserChanged;
            // UserChanged has two handlers: one stores the user's data and email, and the other
            // reports the status to the page.
            session.UserChanged += OnUserChangedStatus;
            session.LoggedOut += OnLoggedOut;
            session.Exiting += OnExiting;
        }

        /// <summary>
        /// Opens a session event router only to learn of sign-ins. Any failure is swallowed so the
        /// form still loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                var router = new SessionEventRouter();
                router.SignedIn += OnSignedIn;
                router.EnsureOpen();
            }
            catch { }
        }

        /// <summary>
        /// Once the page has loaded, it receives three text pairs as one JSON object and then the
        /// Idle status.
        /// </summary>
        protected override void OnLoadEnd(Overlay o, String url)
        {
            base.OnLoadEnd(o, url);

            var dict = new Dictionary<String, String>
            {
                { StringTable.GetString(704), StringTable.GetString(733) },
                { StringTable.GetString(782), StringTable.GetString(805) },
                { StringTable.GetString(856), StringTable.GetString(867) }
            };

            SendTexts(dict);
            SetStatus(StatusCode.Idle);
        }

        /// <summary>
        /// Stops, then re-arms itself while offline collection has not signalled or the worker is
        /// busy, telling the page it is busy each time. Once both are done it stays stopped.
        /// WaitOne(0) polls without blocking the UI thread.
        /// </summary>
        private void OnBusyTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            var timer = (Timer)sender;
            timer.Stop();

            if (!collector.OfflineCollectionDone.WaitOne(0) || Worker.IsBusy)
            {
                SetBusy(true);
                timer.Start();
            }
        }

        /// <summary>
        /// Boolean.ToString gives True or False, which is lowered to true or false for the page.
        /// </summary>
        private void SetBusy(Boolean busy)
        {
            FormInvoker.Invoke(this, () => ProcessJSCallback(StringTable.GetString(9704), busy.ToString().ToLower()));
        }

        /// <summary>
        /// Dispatches page calls by exact, case-sensitive name. Only names not matched here reach
        /// ProcessOtherJSCall, and they arrive in lower case. The parameter is URL-unescaped first,
        /// so every handler sees decoded text.
        /// </summary>
        protected override void ProcessJSCall(String methodName, String callback, String param)
        {
            base.ProcessJSCall(methodName, callback, param);

            if (!String.IsNullOrEmpty(methodName))
            {
                String lowerName = methodName.ToLower();
                param = Uri.UnescapeDataString(param);

                if (methodName.Equals(JsCallNames.CmdExit) || methodName.Equals(JsCallNames.CmdClose))
                {
                    ConfirmExit();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdSetFocus))
                {
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdStart) || methodName.Equals(JsCallNames.CmdResume))
                {
                    CloseCollector();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdStartSending))
                {
                    StartSending();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdAbort))
                {
                    AbortSending();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdOpenUrl))
                {
                    OpenFile(param);
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdSaveLog))
                {
                    SaveLogAs();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdViewLog))
                {
                    ResetSession();
                    return;
                }

                if (methodName.Equals(JsCallNames.CmdOpenFile))
                {
                    ShowDialogRequested();
                    return;
                }

                // registering email
                if (methodName.Equals(JsCallNames.CmdSetEmail))
                {
                    // An empty address shows a message and leaves the collector unopened, so
                    // collection starts only once an email is set.
                    if (String.IsNullOrEmpty(param))
                    {
                        MessageBox.Show(this, StringTable.GetString(904), Text);
                        return;
                    }

                    Email = param;
                    OpenCollector();
                    return;
                }

                // registering bug desc before send bug
                if (methodName.Equals(JsCallNames.CmdSetDescription))
                {
                    BugDescription = param;
                    return;
                }

                ProcessOtherJSCall(lowerName, param);
            }
        }

        /* OnFormClosing
         * 
         * USAGE:
         * 
         * Runs when this Form (CEFForm) is being
         * closed.
         * 
         */
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cleanup runs on a background thread, so closing does not wait for the collector and
            // cache to be disposed, and the thread does not keep the process alive.
            base.OnFormClosing(e);

            var cleanupThread = new Thread(Cleanup)
            {
                IsBackground = true
            };
            cleanupThread.Start();
        }

        /// <summary>
        /// Disposes the collector and cache and clears user state, logging before and after.
        /// Exceptions are logged only while the form is still alive and are otherwise dropped.
        /// Called on its own thread at close, and directly by ResetSessionCore before Initialize.
        /// </summary>
        private void Cleanup()
        {
            Utilities.Log(StringTable.GetString(1210));
            try
            {
                if (!IsDisposed && !Disposing)
                {
                    // The page call and the dialog reset are skipped once the form is disposed or
                    // disposing.
                    ProcessJSCallback(StringTable.GetString(1239), "");
                    SaveDialog.FileName = String.Empty;
                }

                collector.Dispose();
                fileCache.Dispose();
                collector = null;
                UserData = null;
                Email = null;
                BugDescription = null;
            }
            catch (Exception ex)
            {
                if (!IsDisposed && !Disposing)
                {
                    Utilities.LogException(ex);
                }
            }
            finally
            {
                Utilities.Log(StringTable.GetString(1258));
            }
        }

        private void NotifyLogin() =>
            RaiseJSEvent(JsCallNames.CmdLogin);

        private void NotifyLogout() =>
            RaiseJSEvent(JsCallNames.CmdLogout);

        private void NotifyCompleted()
        {
            SetStatus(StatusCode.Collected);
        }

        /// <summary>
        /// Only successful stores reach the page. The identifier and its viewability go as JSON, on
        /// the UI thread and only while the form exists, and the busy flag is then cleared. A null
        /// identifier makes SavedReport throw.
        /// </summary>
        private void ReportStoredFile(FileOperationEventArgs args)
        {
            if (args.Success)
            {
                SavedReport report = new SavedReport(args.Identifier);
                FormInvoker.Invoke(this, () =>
                {
                    if (!IsDisposed)
                    {
                        ProcessJSCallback(JsCallNames.CmdViewable, Utilities.ToJson<SavedReport>(report));

                        SetBusy(false);
                    }
                });
            }
        }

        /// <summary>
        /// Marshals to the UI thread and drops the call once the form is disposed, so handlers
        /// raised off the UI thread can report status through it.
        /// </summary>
        private void SetStatus(StatusCode status)
        {
            FormInvoker.Invoke(this, () =>
            {
                if (!IsDisposed)
                {
                    ProcessJSCallback(JsCallNames.CmdStatus, status.ToString());
                }
            });
        }

        /// <summary>
        /// Guarded by IsOpen, so repeated page calls do nothing extra; CloseCollector below works
        /// the same way.
        /// </summary>
        private void OpenCollector()
        {
            if (!collector.IsOpen)
            {
                collector.EnsureOpen();
            }
        }

        private void CloseCollector()
        {
            if (collector.IsOpen)
            {
                collector.EnsureClosed();
            }
        }

        /// <summary>
        /// Aborting the client in use makes the pending send fail with an abort error, which
        /// OnWorkerCompleted reports as Aborted. With no send running, it only clears the field.
        /// </summary>
        private void AbortSending()
        {
            if (XbsService != null)
            {
                XbsService.Abort();
            }

            XbsService = null;
        }

        /// <summary>
        /// A second request while a send runs is ignored. The busy timer starts with the send, so
        /// the page shows busy only if it lasts past four seconds.
        /// </summary>
        private void StartSending()
        {
            if (!Worker.IsBusy)
            {
                Worker.RunWorkerAsync();
                busyTimer.Start();
            }
        }

        /// <summary>
        /// Only keys that ViewableFiles accepts are opened through the shell, using the path stored
        /// under that key in the current snapshot.
        /// </summary>
        private void OpenFile(string key)
        {
            if (ViewableFiles.IsViewable(key))
            {
                Process.Start(Files[key]);
            }
        }

        private void SaveLogAs()
        {
            FormInvoker.Invoke(this, SaveLogAsCore);
        }

        /// <summary>
        /// Runs on the UI thread, and paths that do not parse as absolute URIs are ignored. The
        /// path goes to the page as a JSON string with a text replacement applied, and an existing
        /// file is then passed to a process started from table strings.
        /// </summary>
        private void ShowSavedFile(string path)
        {
            FormInvoker.Invoke(this, () =>
            {
                if (!IsDisposed)
                {
                    Uri uri;
                    if (Uri.TryCreate(path, UriKind.Absolute, out uri))
                    {
                        String json = Utilities.ToJson<String>(path).Replace(StringTable.GetString(9743), StringTable.GetString(9748));
                        ProcessJSCallback(JsCallNames.CmdOpenFile, json);

                        // highlights in explorer
                        if (File.Exists(path))
                        {
                            Process.Start(StringTable.GetString(9757), String.Concat(StringTable.GetString(9782), path, StringTable.GetString(9803)));
                        }
                    }
                }
            });
        }

        private void ShowDialogRequested()
        {
            FormInvoker.Invoke(this, ShowDialogCore);
        }

        private void ResetSession()
        {
            FormInvoker.Invoke(this, ResetSessionCore);
        }

        private void ConfirmExit()
        {
            FormInvoker.Invoke(this, ConfirmExitCore);
        }

        private void SaveLogAsCore()
        {
            PromptSaveLog();
        }

        private void ShowDialogCore()
        {
            if (!IsDisposed)
            {
                SetStatus(StatusCode.ShowingDialog);
            }
        }

        /// <summary>
        /// Disposes the current collector and cache, builds new ones with sendCount back at zero,
        /// and hands the browser its current address again.
        /// </summary>
        private void ResetSessionCore()
        {
            Cleanup();
            Initialize();
            base.Url = base.Url;
        }

        /// <summary>
        /// Yes closes the form, which starts Cleanup through OnFormClosing. No leaves everything as
        /// it is.
        /// </summary>
        private void ConfirmExitCore()
        {
            var result = MessageBox.Show(StringTable.GetString(1285), StringTable.GetString(1346) + Text,
                                         MessageBoxButtons.YesNo);

            if (result == DialogResult.Yes)
            {
                Close();
            }
        }

        /// <summary>
        /// Zips the current snapshot into memory and returns the stream's content as a string for
        /// the send call.
        /// </summary>
        private String BuildArchive()
        {
            String content;
            using (Stream stream = new MemoryStream())
            {
                WriteArchive(stream, Files);

                content = Utilities.StreamToString(stream);
            }

            return content;
        }

        private void WriteArchive(Stream stream, IDictionary<String, String> files)
        {
            ZipHelper.WriteZipArchive(stream, files);
        }

        /// <summary>
        /// An OK with an empty name shows a message and asks again, and Cancel stops the loop. An
        /// ArgumentException from SaveLog ends the prompt silently, while any other exception from
        /// it propagates. A successful save is reported to the page and shown.
        /// </summary>
        private void PromptSaveLog()
        {
            while (true)
            {
                SaveDialog.FileName = GetDefaultFileName();
                if (SaveDialog.ShowDialog() == DialogResult.OK)
                {
                    //If file name is not an empty string open it for saving.
                    if (SaveDialog.FileName != String.Empty)
                    {
                        var fileName = SaveDialog.FileName;

                        try
                        {
                            SaveLog(fileName);
                        }
                        catch (ArgumentException) { return; }

                        ShowSavedFile(fileName);
                        return;
                    }

                    MessageBox.Show(StringTable.GetString(1034), StringTable.GetString(1083), MessageBoxButtons.OK);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// File.Create overwrites an existing file, and the archive holds the current snapshot.
        /// </summary>
        private void SaveLog(String path)
        {
            using (Stream stream = File.Create(path))
            {
                WriteArchive(stream, Files);
            }
        }

        /// <summary>
        /// Fills the format with the UTC time and, when a non-empty username is known, a separator
        /// plus that name. Otherwise the second slot is empty.
        /// </summary>
        private String GetDefaultFileName()
        {
            String user = UserData != null ? UserData.Username : null;
            String format = StringTable.GetString(1104);
            DateTime now = DateTime.UtcNow;
            return String.Format(format, now.ToString(StringTable.GetString(1145)),
                                 String.IsNullOrEmpty(user) ? String.Empty : StringTable.GetString(1184) + user);
        }

        /// <summary>
        /// The JSON is logged before it goes to the page.
        /// </summary>
        private void SendTexts(IDictionary<String, String> texts)
        {
            String json = Utilities.ToJson<IDictionary<String, String>>(texts);
            Utilities.Log(json);
            ProcessJSCallback(StringTable.GetString(1187), json);
        }

        #region Events
        private void OnFileStored(Object sender, FileOperationEventArgs args)
        {
            ReportStoredFile(args);
        }

        /// <summary>
        /// Runs on the worker thread. With no user data or endpoint hash, a fixed table string
        /// stands in for the hash. The description gets a trailing newline and is empty when unset.
        /// The archive is built before the client is created.
        /// </summary>
        private void OnWorkerDoWork(Object sender, DoWorkEventArgs args)
        {
            sendCount++;

            String id = null,
                   endpointHash = null;

            var user = UserData;
            if (user != null)
            {
                id = user.UserId;
                endpointHash = user.EndpointHash;
            }

            String description = (BugDescription ?? "") + Environment.NewLine;
            String content = BuildArchive();
            String hash = String.IsNullOrEmpty(endpointHash) ? StringTable.GetString(967) : endpointHash;

            using (var client = new XbsControllerPortTypeClient())
            {
                // Published so AbortSending can reach it; the finally clears it before the client
                // is disposed.
                XbsService = client;
                try
                {
                    // Either flag writes a local copy named from GetDefaultFileName plus a fixed
                    // suffix. SaveOnly also skips the send, so the run ends successfully after
                    // saving.
                    Boolean saveOnly = Program.FeatureFlags[ConfigKey.SaveOnly], saveCopy = Program.FeatureFlags[ConfigKey.SaveCopy];
                    if (saveOnly | saveCopy)
                    {
                        /* SAVE FILE */
                        SaveLog(GetDefaultFileName() + StringTable.GetString(970));
                    }

                    SetStatus(StatusCode.Submitting);

                    /* SEND */
                    if (!saveOnly)
                    {
                        try
                        {
                            client.logdbgview3(Email, hash, content, description);
                        }
                        catch (Exception e)
                        {
                            Utilities.LogException(e);
                            // Wrapping the error lets OnWorkerCompleted tell failures of the call
                            // itself from errors in building or saving the archive.
                            throw new SendFailedException(e);
                        }
                    }
                }
                finally
                {
                    XbsService = null;
                }
            }
        }

        /// <summary>
        /// Runs when the worker finishes: stops the timer, clears busy, then maps the outcome. No
        /// error gives Succeeded, ArgumentException gives InvalidInput, and an aborted call gives
        /// Aborted. A fault shows a message, and so does any error that did not come from the send
        /// call; both end as Failed, as do other send failures, without a message.
        /// </summary>
        private void OnWorkerCompleted(Object sender, RunWorkerCompletedEventArgs args)
        {
            busyTimer.Stop();
            SetBusy(false);

            // ERR
            Exception err = args.Error;
            if (err == null)
            {
                SetStatus(StatusCode.Succeeded);
                return;
            }

            if (err is ArgumentException)
            {
                SetStatus(StatusCode.InvalidInput);
                return;
            }

            if (err is SendFailedException)
            {
                Exception inner = err.InnerException;

                // network error: a fault or an abort is itself the communication error; any other
                // one (a web exception inside) is only reported as failure
                if (inner != null && inner is CommunicationException)
                {
                    // Server error
                    if (inner is FaultException)
                    {
                        MessageBox.Show(StringTable.GetString(979) + err.ToString() + StringTable.GetString(1002) + err.Message, StringTable.GetString(1023), MessageBoxButtons.OK);
                    }
                    else if (inner is CommunicationObjectAbortedException)
                    {
                        SetStatus(StatusCode.Aborted);
                        return;
                    }
                }
            }
            // other errors
            else
            {
                MessageBox.Show(StringTable.GetString(979) + err.ToString() + StringTable.GetString(1002) + err.Message, StringTable.GetString(1023), MessageBoxButtons.OK);
            }

            SetStatus(StatusCode.Failed);
        }

        private void OnConnected(Object sender, EventArgs args)
        {
            NotifyLogin();
        }

        private void OnDisconnected(Object sender, EventArgs args)
        {
            NotifyLogout();
        }

        /// <summary>
        /// Opening starts the busy timer and reports Collecting. Closing, below, stops it, clears
        /// busy and reports Collected.
        /// </summary>
        private void OnCollectorOpened(Object sender, EventArgs args)
        {
            busyTimer.Start();
            SetStatus(StatusCode.Collecting);
        }

        private void OnCollectorClosed(Object sender, EventArgs args)
        {
            busyTimer.Stop();
            SetBusy(false);
            NotifyCompleted();
        }

        private void HandleConnected(Object sender, EventArgs args)
        {
            NotifyLogin();
        }

        private void HandleDisconnected(Object sender, EventArgs args)
        {
            NotifyLogout();
        }

        private void OnFileCollected(Object sender, FileOperationEventArgs args)
        {
            ReportStoredFile(args);
        }

        private void OnSyncCompleted(Object sender, EventArgs args)
        {
            SetStatus(StatusCode.SyncCompleted);
        }

        private void OnHostStarted(Object sender, EventArgs args)
        {
            SetStatus(StatusCode.HostStarted);
        }

        /// <summary>
        /// Replaces any email set from the page with the user's own.
        /// </summary>
        private void OnUserChanged(Object sender, UserDataEventArgs args)
        {
            UserData = args;
            Email = args.Email;
        }

        private void OnUserChangedStatus(Object sender, UserDataEventArgs args)
        {
            SetStatus(StatusCode.UserChanged);
        }

        private void OnLoggedOut(Object sender, EventArgs args)
        {
            SetStatus(StatusCode.LoggedOut);
        }

        private void OnExiting(Object sender, EventArgs args)
        {
            SetStatus(StatusCode.Exiting);
        }

        /// <summary>
        /// Sends the signed-in email to the page under the same name that CmdSetEmail uses.
        /// Failures are ignored.
        /// </summary>
        private void OnSignedIn(Object sender, SignInEventArgs args)
        {
            try
            {
                ProcessJSCallback(StringTable.GetString(1239), args.Email);
            }
            catch { }
        }
        #endregion Events

        #region Nested types
        /// <summary>
        /// Status values sent to the page as strings through SetStatus. The private constructor
        /// limits them to the fields below.
        /// </summary>
        private sealed class StatusCode : NamedText
        {
            private StatusCode(String name) : base(name) { }

            public static readonly StatusCode Idle = new StatusCode(StringTable.GetString(9074));

            public static readonly StatusCode Collecting = new StatusCode(StringTable.GetString(9085));

            public static readonly StatusCode SyncCompleted = new StatusCode(StringTable.GetString(9116));

            public static readonly StatusCode HostStarted = new StatusCode(StringTable.GetString(9131));

            public static readonly StatusCode UserChanged = new StatusCode(StringTable.GetString(9148));

            public static readonly StatusCode LoggedOut = new StatusCode(StringTable.GetString(9165));

            public static readonly StatusCode Exiting = new StatusCode(StringTable.GetString(9184));

            public static readonly StatusCode Collected = new StatusCode(StringTable.GetString(9199));

            public static readonly StatusCode LogSending = new StatusCode(StringTable.GetString(9226));

            public static readonly StatusCode InvalidInput = new StatusCode(StringTable.GetString(9235));

            public static readonly StatusCode ShowingDialog = new StatusCode(StringTable.GetString(9252));

            public static readonly StatusCode Failed = new StatusCode(StringTable.GetString(9271));

            public static readonly StatusCode Aborted = new StatusCode(StringTable.GetString(9302));

            public static readonly StatusCode Submitting = new StatusCode(StringTable.GetString(9333));

            public static readonly StatusCode Succeeded = new StatusCode(StringTable.GetString(9358));

            public static readonly StatusCode Completed = new StatusCode(StringTable.GetString(9377));
        }

        /// <summary>
        /// Names the page uses in calls to the form and in callbacks from it. ProcessJSCall
        /// compares them case-sensitively.
        /// </summary>
        private static class JsCallNames
        {
            public static readonly String CmdSetFocus = StringTable.GetString(9400);

            public static readonly String CmdStart = StringTable.GetString(9411);

            public static readonly String CmdResume = StringTable.GetString(9420);

            public static readonly String CmdStartSending = StringTable.GetString(9429);

            public static readonly String CmdAbort = StringTable.GetString(9438);

            public static readonly String CmdViewLog = StringTable.GetString(9455);

            public static readonly String CmdOpenUrl = StringTable.GetString(9470);

            public static readonly String CmdSaveLog = StringTable.GetString(9479);

            public static readonly String CmdExit = StringTable.GetString(8745);

            public static readonly String CmdClose = StringTable.GetString(9488);

            public static readonly String CmdViewable = StringTable.GetString(9497);

            public static readonly String CmdOpenFile = StringTable.GetString(9526);

            public static readonly String CmdLogin = StringTable.GetString(9547);

            public static readonly String CmdLogout = StringTable.GetString(9578);

            public static readonly String CmdStatus = StringTable.GetString(9607);

            public static readonly String CmdSetEmail = StringTable.GetString(1239);

            public static readonly String CmdSetDescription = StringTable.GetString(9636);
        }
        #endregion Nested types

        /// <summary>
        /// Serialized to JSON for the page after a file is stored. Viewability is fixed when the
        /// report is constructed from the identifier.
        /// </summary>
        private sealed class SavedReport
        {
            private String id;

            private Boolean isViewable;

            public SavedReport(String identifier)
            {
                if (identifier == null) { throw new ArgumentNullException(); }
                Id = identifier;
                IsViewable = ViewableFiles.IsViewable(identifier);
            }

            public String Id
            {
                get
                {
                    return id;
                }
                set
                {
                    id = value;
                }
            }

            public Boolean IsViewable
            {
                get
                {
                    return isViewable;
                }
                set
                {
                    isViewable = value;
                }
            }
        }

        /// <summary>
        /// Marks errors thrown by the send call itself. The one-argument constructor leaves
        /// Attempts at 0.
        /// </summary>
        [Serializable]
        private sealed class SendFailedException : Exception
        {
            public SendFailedException(Exception inner)
                : this(inner, 0)
            {
            }

            public SendFailedException(Exception inner, Int32 attempts)
                : base(StringTable.GetString(9675), inner)
            {
                Attempts = attempts;
            }

            public Int32 Attempts { get; set; }
        }
    }
}
