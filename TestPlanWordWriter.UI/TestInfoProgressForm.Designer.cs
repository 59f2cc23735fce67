namespace TestPlanWordWriter.UI
{
    partial class TestInfoProgressForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.pgbPlansProgress = new System.Windows.Forms.ProgressBar();
            this.lblTestSuitesProgress = new System.Windows.Forms.Label();
            this.pgbSuitesProgress = new System.Windows.Forms.ProgressBar();
            this.lblTestCasesProgress = new System.Windows.Forms.Label();
            this.lblTestPlansProgress = new System.Windows.Forms.Label();
            this.lblTestCaseInfo = new System.Windows.Forms.Label();
            this.lblTestSuiteInfo = new System.Windows.Forms.Label();
            this.lblTestPlanInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(232, 288);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(105, 33);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pgbPlansProgress
            // 
            this.pgbPlansProgress.Location = new System.Drawing.Point(20, 108);
            this.pgbPlansProgress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pgbPlansProgress.Name = "pgbPlansProgress";
            this.pgbPlansProgress.Size = new System.Drawing.Size(523, 33);
            this.pgbPlansProgress.TabIndex = 2;
            // 
            // lblTestSuitesProgress
            // 
            this.lblTestSuitesProgress.AutoSize = true;
            this.lblTestSuitesProgress.Location = new System.Drawing.Point(17, 14);
            this.lblTestSuitesProgress.Name = "lblTestSuitesProgress";
            this.lblTestSuitesProgress.Size = new System.Drawing.Size(146, 17);
            this.lblTestSuitesProgress.TabIndex = 4;
            this.lblTestSuitesProgress.Text = "Processing test suites";
            // 
            // pgbSuitesProgress
            // 
            this.pgbSuitesProgress.Location = new System.Drawing.Point(20, 40);
            this.pgbSuitesProgress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pgbSuitesProgress.Name = "pgbSuitesProgress";
            this.pgbSuitesProgress.Size = new System.Drawing.Size(523, 33);
            this.pgbSuitesProgress.TabIndex = 5;
            // 
            // lblTestCasesProgress
            // 
            this.lblTestCasesProgress.AutoSize = true;
            this.lblTestCasesProgress.Location = new System.Drawing.Point(17, 253);
            this.lblTestCasesProgress.Name = "lblTestCasesProgress";
            this.lblTestCasesProgress.Size = new System.Drawing.Size(146, 17);
            this.lblTestCasesProgress.TabIndex = 6;
            this.lblTestCasesProgress.Text = "lblTestCasesProgress";
            // 
            // lblTestPlansProgress
            // 
            this.lblTestPlansProgress.AutoSize = true;
            this.lblTestPlansProgress.Location = new System.Drawing.Point(17, 83);
            this.lblTestPlansProgress.Name = "lblTestPlansProgress";
            this.lblTestPlansProgress.Size = new System.Drawing.Size(143, 17);
            this.lblTestPlansProgress.TabIndex = 7;
            this.lblTestPlansProgress.Text = "Processing test plans";
            // 
            // lblTestCaseInfo
            // 
            this.lblTestCaseInfo.AutoSize = true;
            this.lblTestCaseInfo.Location = new System.Drawing.Point(17, 223);
            this.lblTestCaseInfo.Name = "lblTestCaseInfo";
            this.lblTestCaseInfo.Size = new System.Drawing.Size(105, 17);
            this.lblTestCaseInfo.TabIndex = 8;
            this.lblTestCaseInfo.Text = "lblTestCaseInfo";
            // 
            // lblTestSuiteInfo
            // 
            this.lblTestSuiteInfo.AutoSize = true;
            this.lblTestSuiteInfo.Location = new System.Drawing.Point(17, 191);
            this.lblTestSuiteInfo.Name = "lblTestSuiteInfo";
            this.lblTestSuiteInfo.Size = new System.Drawing.Size(105, 17);
            this.lblTestSuiteInfo.TabIndex = 9;
            this.lblTestSuiteInfo.Text = "lblTestSuiteInfo";
            // 
            // lblTestPlanInfo
            // 
            this.lblTestPlanInfo.AutoSize = true;
            this.lblTestPlanInfo.Location = new System.Drawing.Point(17, 159);
            this.lblTestPlanInfo.Name = "lblTestPlanInfo";
            this.lblTestPlanInfo.Size = new System.Drawing.Size(101, 17);
            this.lblTestPlanInfo.TabIndex = 10;
            this.lblTestPlanInfo.Text = "lblTestPlanInfo";
            // 
            // TestInfoProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 338);
            this.Controls.Add(this.lblTestPlanInfo);
            this.Controls.Add(this.lblTestSuiteInfo);
            this.Controls.Add(this.lblTestCaseInfo);
            this.Controls.Add(this.lblTestPlansProgress);
            this.Controls.Add(this.lblTestCasesProgress);
            this.Controls.Add(this.pgbSuitesProgress);
            this.Controls.Add(this.lblTestSuitesProgress);
            this.Controls.Add(this.pgbPlansProgress);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestInfoProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Progress";
            this.Load += new System.EventHandler(this.TestInfoProgressForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar pgbPlansProgress;
        private System.Windows.Forms.Label lblTestSuitesProgress;
        private System.Windows.Forms.ProgressBar pgbSuitesProgress;
        private System.Windows.Forms.Label lblTestCasesProgress;
        private System.Windows.Forms.Label lblTestPlansProgress;
        private System.Windows.Forms.Label lblTestCaseInfo;
        private System.Windows.Forms.Label lblTestSuiteInfo;
        private System.Windows.Forms.Label lblTestPlanInfo;
    }
}
