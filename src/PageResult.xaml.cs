/*
 * Shows the hardware checks for a Windows 11 upgrade and their results, and handles the page's
 * about, language, support, help and link actions. The constructor fills in the database date, and
 * Open makes the page the main window's content. The start button hands StartTest to a worker
 * task. StartTest runs each Win11Tester check in turn and marshals every UI change through the
 * Dispatcher. ApplyTestResult turns each check's result list into label text, a pass or fail mark
 * and the CPU/TPM summary boxes, and returns how many results failed. StartTest sums those counts
 * to choose the final banner.
 */
using Ash_Inet;
using Ash_Lang2;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Ash_Lang2.Interop;
using Win11CompatibilityTester;

namespace win11compat
{
    /// <summary>
    /// Interaction logic for PageResult.xaml
    /// </summary>
    public partial class PageResult : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set in Open and used for logging, as the argument to every tester call, as the parent
        /// for centered dialogs and as the source of the window handle in OnSupport.
        /// </summary>
        public MainWindow mainWindow;

        public PageResult(MainWindow main)
        {

            InitializeComponent();

            this.SpecDate.Content = Win11Tester.getDatabaseTimeStamp().ToLongDateString();

            // Open must run before any handler, because every handler that logs or centers a
            // dialog reads mainWindow.
            Open(main);
        }

        public void Open(MainWindow main)
        {
            var baseDate = Win11Tester.getDatabaseTimeStamp();
            var wver = Win11Tester.getMajorWindowsVersion();
            var sAlreadyWin11 = Lang._("win11compat.IsAlreadyWin11", "Congratulations! You have already installed Windows 11.");
            this.mainWindow = main;
            // Replaces the window's content with this page, so the page is shown as soon as the
            // constructor returns.
            this.mainWindow.Content = this;
        }


        /// <summary>
        /// Always throws when raised, so the exception leaves a UI-thread event handler unhandled.
        /// </summary>
        private void OnDebugCrash(object sender, RoutedEventArgs e)
        {
            throw new InvalidOperationException("Not Implemented");
        }

        private void OnStartTest(object sender, RoutedEventArgs e)
        {

            mainWindow.logLine("Starting Tests ...");

            // Runs the tests off the UI thread so the window stays responsive. StartTest must
            // therefore touch controls only through the Dispatcher. A check that throws ends the
            // run: the button is enabled again and the exception goes to the app's crash handler.
            Task.Factory.StartNew(() => StartTest()).ContinueWith(t => this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.button_start.IsEnabled = true;
                throw t.Exception;
            })), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs on a worker thread, so every control access goes through Dispatcher.Invoke. It
        /// first resets all rows to a placeholder with spinners visible, then runs the eight checks
        /// in a fixed order, then shows the summary banner.
        /// </summary>
        public void StartTest()
        {

            this.Dispatcher.Invoke((Action)(() =>
            {
                // The button stays disabled for the whole run and is re-enabled only at the end
                // or when a check throws, so a second run cannot start while one is in progress.
                this.button_start.IsEnabled = false;
                this.more_info.Visibility = Visibility.Hidden;

                this.cpu_spec.Content = "...";
                this.ram_spec.Content = "...";
                this.hdd_spec.Content = "...";
                this.uefi_spec.Content = "...";
                this.secboot_spec.Content = "...";
                this.tpm_spec.Content = "...";
                this.dx_spec.Content = "...";
                this.screen_spec.Content = "...";

                this.cpu_check.Content = "";
                this.ram_check.Content = "";
                this.hdd_check.Content = "";
                this.uefi_check.Content = "";
                this.secboot_check.Content = "";
                this.tpm_check.Content = "";
                this.dx_check.Content = "";
                this.screen_check.Content = "";

                this.cpu_box_true.Visibility = Visibility.Hidden;
                this.cpu_box_false.Visibility = Visibility.Hidden;
                this.tpm_box_true.Visibility = Visibility.Hidden;
                this.tpm_box_false.Visibility = Visibility.Hidden;

                this.cpu_progress.Visibility = Visibility.Visible;
                this.ram_progress.Visibility = Visibility.Visible;
                this.hdd_progress.Visibility = Visibility.Visible;
                this.uefi_progress.Visibility = Visibility.Visible;
                this.secboot_progress.Visibility = Visibility.Visible;
                this.tpm_progress.Visibility = Visibility.Visible;
                this.dx_progress.Visibility = Visibility.Visible;
                this.screen_progress.Visibility = Visibility.Visible;
                this.tpm_box_progress.Visibility = Visibility.Visible;
                this.cpu_box_progress.Visibility = Visibility.Visible;

                this.result_text.Visibility = Visibility.Hidden;
                this.result_border.Visibility = Visibility.Hidden;

            }));

            // Sum of failing results across all checks. The lambdas below capture and increment
            // it. Dispatcher.Invoke blocks until the UI thread has run each lambda, so every
            // increment is done before the next check starts, and the value read at the end is the
            // full total.
            int failCount = 0;
            Win11Tester win11tester = new Win11Tester();
            win11tester.internaltestConstants(mainWindow);

            // result is reused for every check. Each lambda reads it during the synchronous
            // Invoke, before the next assignment. Posting with BeginInvoke instead could let a
            // lambda apply a later check's list to the wrong row.
            List<Win11Tester.TestResult> result = win11tester.testCPU(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.cpu_spec, this.cpu_check, this.cpu_progress);
            }));
            // Pauses the worker, not the UI thread, between checks, so the rows fill in one after
            // another while the window keeps repainting.
            Thread.Sleep(500);

            result = win11tester.testMemory(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.ram_spec, this.ram_check, this.ram_progress);
            }));
            Thread.Sleep(500);

            result = win11tester.testHddSpace(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.hdd_spec, this.hdd_check, this.hdd_progress);
            }));
            Thread.Sleep(500);

            result = win11tester.testPartitionUEFI(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.uefi_spec, this.uefi_check, this.uefi_progress);
            }));
            Thread.Sleep(500);

            result = win11tester.testSecureBoot(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.secboot_spec, this.secboot_check, this.secboot_progress);
            }));
            Thread.Sleep(500);

            result = win11tester.testTPM(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.tpm_spec, this.tpm_check, this.tpm_progress);
            }));
            Thread.Sleep(0);

            result = win11tester.testGraphicsCard(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.dx_spec, this.dx_check, this.dx_progress);
            }));
            Thread.Sleep(500);

            result = win11tester.testScreenResolutions(mainWindow);
            this.Dispatcher.Invoke((Action)(() =>
            {
                failCount += this.ApplyTestResult(result, this.screen_spec, this.screen_check, this.screen_progress);
            }));
            Thread.Sleep(500);


            // The banner was hidden during the reset and appears only after all eight rows are
            // filled.
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.result_text.Visibility = Visibility.Visible;
                this.result_border.Visibility = Visibility.Visible;
            }));

            // A single failing result in any check gives the failure banner. more_info, hidden at
            // the start, becomes visible again only on success.
            if (failCount == 0)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.result_border.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 161, 209, 169)); 
                    this.result_text.Content = Lang._("win11compat.Result.Success", "Good news: Your PC meets the current Windows 11 requirements!"); 
                    this.more_info.Visibility = Visibility.Visible;
                }));
            }
            else
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.result_border.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 238, 191, 195));
                    this.result_text.Content = Lang._("win11compat.Result.Failure", "Your PC does not meet the current Windows 11 requirements!"); 

                }));
            }

            // The normal end of a run, matching the re-enable in the fault continuation of
            // OnStartTest.
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.button_start.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Must be called on the UI thread, since it sets control properties. It joins every
        /// result's sInfo with ", " into textEl, marks the row passed only if all results pass,
        /// hides the row's spinner and returns the number of failing results. Example: results
        /// "pass, 4 cores" and "fail, 1.2 GHz" give text "4 cores, 1.2 GHz", the fail mark and a
        /// return value of 1. An empty list gives empty text, the pass mark and 0.
        /// </summary>
        public int ApplyTestResult(List<Win11Tester.TestResult> results, System.Windows.Controls.Label textEl, System.Windows.Controls.Label checkEl, System.Windows.Controls.Image progressImage)
        {
            mainWindow.logLine("ApplyTestResult()");

            int failCount = 0;
            bool pass = true;
            string info = "";

            foreach (Win11Tester.TestResult r in results)
            {
                if (r.state != Win11Tester.TestState.pass)
                {
                    pass = false;
                    failCount++;
                }
                if (info.Length > 0)
                {
                    info += ", ";
                }
                info += r.sInfo;
            }
            
            textEl.Content = info;

            // The two marks differ in character, font size and color, so a row restyled by a later
            // run always gets all three set.
            if (pass)
            {
                checkEl.Content = "a";
                checkEl.FontSize = 28;
                checkEl.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 43, 160, 48));
            }
            else
            {
                checkEl.Content = "r";
                checkEl.FontSize = 20;
                checkEl.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 239, 37, 32));
            }

            progressImage.Visibility = Visibility.Hidden;

            // Only results of type tpm or cpu drive the two summary boxes. Each box takes the
            // whole list's pass flag, not that single result's state, and its spinner is hidden
            // once one of those results is seen.
            foreach(Win11Tester.TestResult r in results)
            {
                if(r.type == Win11Tester.TestType.tpm)
                {
                    if (pass)
                    {
                        this.tpm_box_true.Visibility = Visibility.Visible;
                        this.tpm_box_false.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.tpm_box_true.Visibility = Visibility.Hidden;
                        this.tpm_box_false.Visibility = Visibility.Visible;
                    }

                    this.tpm_box_progress.Visibility = Visibility.Hidden;
                }

                if (r.type == Win11Tester.TestType.cpu)
                {
                    if (pass)
                    {
                        this.cpu_box_true.Visibility = Visibility.Visible;
                        this.cpu_box_false.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.cpu_box_true.Visibility = Visibility.Hidden;
                        this.cpu_box_false.Visibility = Visibility.Visible;
                    }

                    this.cpu_box_progress.Visibility = Visibility.Hidden;
                }
            }

            return failCount;
        }

        /// <summary>
        /// Builds the modal about dialog with a fixed size and a white background. It is titled
        /// with ApplicationName, and its product line is ApplicationName followed by VersionLong in
        /// parentheses.
        /// </summary>
        private void OnAbout(object sender, MouseButtonEventArgs e)
        {
            mainWindow.logLine("OnAbout()");

            Common.AboutDialog abd = new Common.AboutDialog(false);
            AboutContentControl hd = new AboutContentControl();
            abd.Header = hd;
            abd.Width = 600;
            abd.Height = 400;
            abd.BackgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

            abd.Title = Codeman.ApplicationName;
            abd.CenterOnParent(mainWindow);
            abd.ProductText = Codeman.ApplicationName + " (" + Codeman.VersionLong + ")";

            abd.ProductCopyright = Codeman.ApplicationCopyright;
            // Link clicks inside the dialog are routed to AboutDlg_OnLinkClicked while the dialog
            // is open. ShowDialog blocks until it is closed.
            abd.OnLinkClicked += AboutDlg_OnLinkClicked;
            abd.ShowDialog();
        }

        /// <summary>
        /// The EULA and privacy links are opened through AshInetManager by target key. The
        /// information link opens a fixed web address with the system's default handler. Any other
        /// link type does nothing.
        /// </summary>
        private void AboutDlg_OnLinkClicked(Common.AboutDialog.LinkType type)
        {
            if (type == Common.AboutDialog.LinkType.EulaLink)
            {
                AshInetManager.OpenWebTargetInBrowser("eula");
            }

            if (type == Common.AboutDialog.LinkType.PrivacyLink)
            {
                AshInetManager.OpenWebTargetInBrowser("privacypolicy");
            }

            if (type == Common.AboutDialog.LinkType.InformationLink)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://support.pelmerel.com/hc/articles/360021492439"));
            }
        }

        /// <summary>
        /// HandleShowModal blocks until the language dialog closes and reports whether the language
        /// was changed. Only then is the new language ID pushed to AshInetManager and stored in
        /// App.ValueStore under Registry_LanguageId.
        /// </summary>
        private void OnSettings(object sender, MouseButtonEventArgs e)
        {
            mainWindow.logLine("OnSettings()");

            Common.LanguageDialog ld = new Common.LanguageDialog("Win11CompatCS", "", "");
            AboutContentControl hd = new AboutContentControl();
            ld.Header = hd;
            ld.Title = Lang._("win11compat.LanguageDialog.Title", "Language Selection");
            ld.BackgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            ld.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            ld.CenterOnParent(mainWindow);

            bool bModified = ld.HandleShowModal();

            if (bModified)
            {
                var langId = AshLangManager.CurrentLanguage.FullID;

                AshInetManager.SetProductLang(langId);
                App.ValueStore.StoreString(RegistryValues.Registry_LanguageId, langId);
            }
        }

        /// <summary>
        /// Passes the main window's native handle and a fixed menu item ID to the Ash_Inet2 native
        /// call.
        /// </summary>
        private void OnSupport(object sender, MouseButtonEventArgs e)
        {
            mainWindow.logLine("OnSupport()");

            var handle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
            Ash_Inet.Ash_Inet2.ainet_ProcessMenuItem(handle, 5);
        }

        private void OnHelp(object sender, MouseButtonEventArgs e)
        {
            AshInetHelper.OpenHelp("");
        }

        /// <summary>
        /// Inserts the lowercased current language ID into the URL path, for example "en-US"
        /// becomes "en-us", and opens it with the default handler. Setting Handled marks the
        /// navigation request as processed by this handler.
        /// </summary>
        private void OnMoreInfo(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var langId = AshLangManager.CurrentLanguage.FullID.ToLower();
            var sUrl = "https://www.microsoft.com/" + langId + "/windows/windows-11?OCID=1_pchc_windows_app_omc_win";
            System.Diagnostics.Process.Start(sUrl);
            e.Handled = true;
        }

        /// <summary>
        /// Opens help on the "TPM" topic and marks the link's navigation request handled.
        /// </summary>
        private void OnTpmInfo(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            AshInetHelper.OpenHelp("TPM");
            e.Handled = true;
        }
        /// <summary>
        /// Opens the hyperlink's own URI with the system's default handler, so the target lives in
        /// the page markup, not here.
        /// </summary>
        private void OnCpuInfoAmd(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void OnCpuInfoIntel(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Identical to the AMD and Intel handlers: it opens the link's URI and marks the request
        /// handled.
        /// </summary>
        private void OnCpuInfoQualcomm(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
