/*
 * Dialog that lists every test plan of a team project and lets the user pick one. On Load it asks
 * TfsGateway for the plans of TeamProjectCollection and TeamProjectName, which the caller must set
 * beforehand, and fills the list with id and name pairs. Selecting an entry copies its id and name
 * into TestPlan and TestPlanName and enables OK, whose DialogResult set in the designer closes the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.TestManagement.Client;
using TestPlanWordWriter.Common;

namespace TestPlanWordWriter.UI
{
    public partial class CreateControlForm : Form
    {


        #region 

        public TfsTeamProjectCollection TeamProjectCollection
        {
            get
            {
                return this.teamProjectCollection;
            }
            set
            {
                this.teamProjectCollection = value;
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
        /// Null until the user selects a plan; OK starts disabled and is enabled only by a
        /// selection, so a dialog result of OK means this holds a plan id.
        /// </summary>
        public Int32? TestPlan
        {
            get
            {
                return this.testPlan;
            }
            set
            {
                this.testPlan = value;
            }
        }

        public string TestPlanName
        {
            get { return this.testPlanName; }
            set { this.testPlanName = value; }
        }
        #endregion


        System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        TfsTeamProjectCollection teamProjectCollection;
        string teamProjectName;
        Int32? testPlan;
        string testPlanName;

        public CreateControlForm()
        {
            InitializeComponent();
            // The list shows the Name of each item; this is set after InitializeComponent because
            // the list box is created there.
            lstTestPlan.DisplayMember = "Name";
            lstTestPlan.ValueMember = "Id";
        }

        private void CreateControlForm_Load(object sender, EventArgs e)
        {
            ITestPlanCollection allTestPlans =
                TfsGateway.GetTestPlans(
                    this.TeamProjectCollection, 
                    this.TeamProjectName);

            lstTestPlan.Items.Clear();
            foreach (ITestPlan testPlan in allTestPlans)
            {
                TestPlanListInfo item = new TestPlanListInfo() { 
                    Id = testPlan.Id,
                     Name = testPlan.Name
                };

                lstTestPlan.Items.Add(item);
            }
        }

        private void lstTestPlan_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lstTestPlan.SelectedItem != null)
            {
                TestPlanListInfo item = (TestPlanListInfo)this.lstTestPlan.SelectedItem;
                this.TestPlan = item.Id;
                this.TestPlanName = item.Name;
                this.btnOK.Enabled = true;
            }
            else
            {
                // When the selection is cleared, OK is disabled again, but TestPlan and
                // TestPlanName keep the last selected values.
                this.btnOK.Enabled = false;
            }

        }

        private void btnOK_Click(object sender, EventArgs e)
        {

        }

        
    }
}
