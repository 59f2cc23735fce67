/*
 * Runs the slow build of plan details on a background task while this dialog shows progress, and
 * closes itself with OK once every requested plan is built, or shows the error and closes with
 * Abort when a build fails. The caller sets TeamProjectCollection,
 * TeamProjectName and Plans before showing the form; Load then starts DoWork, which hands the
 * collection and project name to a TestPlanInfoSimpleBuilder and subscribes to its progress
 * events. Each event handler formats its message on the worker thread, queues the control update
 * to the UI thread through a captured scheduler and waits for it to finish. Cancel signals the
 * shared CancellationTokenSource and closes the dialog with Cancel; after OK the caller reads
 * TestPlansInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;
using TestPlanWordWriter.Common;
using Microsoft.TeamFoundation.TestManagement.Client;
using Microsoft.TeamFoundation;
using System.Threading;
using System.Threading.Tasks;

namespace TestPlanWordWriter.UI
{
    public partial class TestInfoProgressForm : Form
    {

        #region 

        /// <summary>
        /// Must be set before the form is shown, because Load starts the build with this collection
        /// together with TeamProjectName.
        /// </summary>
        public TfsTeamProjectCollection TeamProjectCollection
        {
            get
            {
                return this.tfsTeamProjectCollection;
            }
            set
            {
                this.tfsTeamProjectCollection = value;
            }
        }

        public string TeamProjectName
        {
            get
            {
                return this.teamProjectName;
            }
            set
            {
                this.teamProjectName = value;
            }
        }

        /// <summary>
        /// Planes used for building TestPlanInfo inscance
        /// </summary>
        public List<UIControlInfo> Plans
        {
            get
            {
                return this.plans;
            }
            set
            {
                this.plans = value;
            }
        }

        /// <summary>
        /// Rebuilt by the background task with one entry per item of Plans, in the same order; read
        /// it only after the dialog returns OK, because after Cancel it may hold just the plans
        /// finished before cancelling.
        /// </summary>
        public List<UIPlanInfo> TestPlansInfo
        {
            get { return this.testPlansInfo; }
            private set { this.testPlansInfo = value; }
        }

        #endregion   

        System.ComponentModel.IContainer components = null;

        TfsTeamProjectCollection tfsTeamProjectCollection;
        string teamProjectName;
        List<UIControlInfo> plans;
        List<UIPlanInfo> testPlansInfo;
        /// <summary>
        /// One token source per form instance; its token gates the start of the background task and
        /// is also passed to every BuildPlanInfo call, so one Cancel click reaches both.
        /// </summary>
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// Default constructor
        /// </summary>
        public TestInfoProgressForm()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            //cancel processing
            this.DialogResult = DialogResult.Cancel;
            // Setting DialogResult on a modal form closes it; the token is handed to
            // BuildPlanInfo, and an OperationCanceledException that reaches the background task is
            // swallowed there.
            this.cts.Cancel();
        }


        private void TestInfoProgressForm_Load(object sender, EventArgs e)
        {
            // Clears the designer placeholder texts before any progress event can arrive.
            this.lblTestCasesProgress.Text = string.Empty;
            this.lblTestCaseInfo.Text = string.Empty;
            this.lblTestPlanInfo.Text = string.Empty;
            this.lblTestSuiteInfo.Text = string.Empty;

            // Started from Load, so the form already exists on the UI thread when DoWork captures
            // that thread's synchronization context.
            this.DoWork();
        }

        private void DoWork()
        {
            // With a null Plans list no task is started, so the dialog stays open until the user
            // cancels it.
            if (this.Plans != null)
            {
                // Captured on the UI thread so that tasks started with it run on that thread;
                // every Refresh method and the final close use this scheduler, because controls
                // may only be changed from the thread that created them.
                var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                TestPlanInfoSimpleBuilder planBuilder =
                    new TestPlanInfoSimpleBuilder(this.TeamProjectCollection, this.TeamProjectName);

                #region Register event handlers for progress bar and test plan information

                // Handlers are attached before the task starts, so no event from the first plan is
                // missed; each one forwards the captured scheduler with the event data.
                planBuilder.TestSuitesProgressChanged +=
                    (sender, eventArgs) => this.RefreshTestSuitesProgress(taskScheduler, eventArgs);

                planBuilder.TestCasesProgressChanged +=
                    (sender, eventArgs) => this.RefreshTestCasesProgress(taskScheduler, eventArgs);

                planBuilder.BeforeTestPlanProcess +=
                    (sender, eventArgs) =>
                    { this.RefreshBeforeTestPlan(taskScheduler, eventArgs); };

                planBuilder.BeforeTestSuiteProcess +=
                    (sender, eventArgs) =>
                    { this.RefreshBeforeTestSuite(taskScheduler, eventArgs); };

                planBuilder.BeforeTestCaseProcess +=
                    (sender, eventArgs) =>
                    { this.RefreshBeforeTestCase(taskScheduler, eventArgs); };

                #endregion

                // The work runs on a thread-pool task; if the token is already cancelled when
                // StartNew is called, the body never runs.
                var task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // A new list is created for each run, so results from different runs
                            // never mix.
                            this.TestPlansInfo =
                                new List<UIPlanInfo>();

                            Int32 currentPlansNumber = 0;
                            Int32 totalPlansNumber = Plans.Count;

                            //get the PlanInfo by all Plans, defined by Plans property
                            foreach (var plan in Plans)
                            {
                                // Called before each plan, so the counter shows the plans finished
                                // so far: with three plans it shows 0 of 3, then 1 of 3, then 2 of
                                // 3.
                                this.RefreshTestPlansProgress(taskScheduler, currentPlansNumber, totalPlansNumber);

                                // The plan id and result settings come from the identification
                                // data of each item in Plans, not from this form.
                                Int32 testPlanId = plan.ControlIdentification.PlanIdFromControlTag;
                                TestResultsSettings testResultsSettings = plan.ControlIdentification.ResultsSettings;


                                UIPlanInfo uIPlanInfo =
                                    new UIPlanInfo();

                                uIPlanInfo.ControlInfo = plan;

                                // Blocking call on the worker thread; the builder raises its
                                // progress events during this call, and each handler waits until
                                // the UI has been updated before returning.
                                uIPlanInfo.PlanInfo =
                                    planBuilder.BuildPlanInfo(testPlanId, this.cts.Token, testResultsSettings);

                                this.TestPlansInfo.Add(uIPlanInfo);

                                currentPlansNumber++;
                            }

                            // Closing must happen on the UI thread, so it is queued through the UI
                            // scheduler; with an empty Plans list the loop is skipped and the
                            // dialog closes at once with OK and an empty TestPlansInfo.
                            Task navigateBackTask = Task.Factory.StartNew(
                                () =>
                                {
                                    this.DialogResult = DialogResult.OK;
                                    this.Close();
                                },
                                CancellationToken.None, TaskCreationOptions.None, taskScheduler
                                );

                            // The worker waits here until the UI thread has set OK and closed the
                            // form.
                            navigateBackTask.Wait();
                        }
                        catch (OperationCanceledException)
                        {   //canceling task is normal located here event
                            //no additional notification 
                        }
                        catch (Exception ex) when (!this.cts.IsCancellationRequested)
                        {
                            // Any other failure is shown on the UI thread, and the dialog then
                            // closes with Abort, so the caller does not read TestPlansInfo.
                            Task.Factory.StartNew(
                                () =>
                                {
                                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    this.DialogResult = DialogResult.Abort;
                                    this.Close();
                                },
                                CancellationToken.None, TaskCreationOptions.None, taskScheduler
                                ).Wait();
                        }
                    }, cts.Token);
            }

        }

        /// <summary>
        /// Refresh Before Test plan execution progress
        /// </summary>
        private void RefreshBeforeTestPlan(TaskScheduler taskScheduler, BeforeTestPlanProcessEventArgs eventArgs)
        {
            // The plan name is read here on the worker thread; only the label assignment is sent
            // to the UI thread.
            string progressMessage =
                String.Format("Processing test plan {0}", eventArgs.TestPlan.Name);

            var testInfoLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestPlanInfo.Text = progressMessage;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            // Waiting pauses the worker until the label shows this plan, so UI updates appear in
            // the same order as the builder raised them.
            testInfoLabelTextTask.Wait();
        }

        /// <summary>
        /// Refresh Before Test suite execution progress
        /// </summary>
        private void RefreshBeforeTestSuite(TaskScheduler taskScheduler, BeforeTestSuiteProcessEventArgs eventArgs)
        {
            string progressMessage =
                String.Format("Processing test suite {0}", eventArgs.TestSuite.Title);

            var testInfoLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestSuiteInfo.Text = progressMessage;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            testInfoLabelTextTask.Wait();
        }

        /// <summary>
        /// Refresh Test plans execution progress
        /// </summary>
        private void RefreshTestPlansProgress(TaskScheduler taskScheduler, Int32 currentPlan, Int32 totalPlans)
        {
            string progressMessage =
                String.Format("Processed {0} of {1} test plans", currentPlan, totalPlans);

            var testInfoLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestPlansProgress.Text = progressMessage;

                            // Maximum is set before Value because a ProgressBar rejects a Value
                            // greater than its Maximum.
                            this.pgbPlansProgress.Maximum = totalPlans;
                            // The suites bar is reset to zero as each new plan starts, since suite
                            // counts belong to one plan.
                            this.pgbSuitesProgress.Value = 0;
                            this.pgbPlansProgress.Value = currentPlan;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            testInfoLabelTextTask.Wait();
        }

        /// <summary>
        /// Refresh Before Test case execution progress
        /// </summary>
        private void RefreshBeforeTestCase(TaskScheduler taskScheduler, BeforeTestCaseProcessEventArgs eventArgs)
        {
            string progressMessage =
                String.Format("Processing test case {0}", eventArgs.TestCase.Title);

            var testInfoLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestCaseInfo.Text = progressMessage;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            testInfoLabelTextTask.Wait();
        }

        /// <summary>
        /// Refresh Test cases execution progress
        /// </summary>
        private void RefreshTestCasesProgress(TaskScheduler taskScheduler, TestCasesInfoProgressChangedEventArgs eventArgs)
        {
            // Test case counts only update a label; no progress bar exists for test cases.
            string progressMessage =
                String.Format("Processed {0} of {1} test cases",
                    eventArgs.ProcessedTestCases,
                    eventArgs.TotalTestCases);

            var progressLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestCasesProgress.Text = progressMessage;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            progressLabelTextTask.Wait();
        }

        /// <summary>
        /// Refresh Test suites execution progress
        /// </summary>
        private void RefreshTestSuitesProgress(TaskScheduler taskScheduler, TestSuitesInfoProgressChangedEventArgs eventArgs)
        {
            string progressMessage =
                String.Format("Processed {0} of {1} test suites",
                    eventArgs.ProcessedTestSuites,
                    eventArgs.TotalTestSuites);

            var progressLabelTextTask =
                Task.Factory.StartNew(
                        // Update the UI.
                        () =>
                        {
                            this.lblTestSuitesProgress.Text = progressMessage;

                            // Maximum is taken from each event, so it follows the suite count of
                            // the current plan; for example, 2 processed of 5 fills two fifths of
                            // the bar.
                            this.pgbSuitesProgress.Maximum = eventArgs.TotalTestSuites;
                            this.pgbSuitesProgress.Value = eventArgs.ProcessedTestSuites;
                        },
                        CancellationToken.None, TaskCreationOptions.None, taskScheduler);

            progressLabelTextTask.Wait();
        }

    }
}
