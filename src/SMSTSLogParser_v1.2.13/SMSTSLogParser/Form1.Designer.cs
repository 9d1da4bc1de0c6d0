namespace SMSTSLogParser
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            btnGetLogs = new System.Windows.Forms.Button();
            cbFileDownloads = new System.Windows.Forms.CheckBox();
            richTextBox1 = new System.Windows.Forms.RichTextBox();
            textBox1 = new System.Windows.Forms.TextBox();
            btnSearch = new System.Windows.Forms.Button();
            btnNext = new System.Windows.Forms.Button();
            btnPrev = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnGetLogs
            // 
            btnGetLogs.Font = new System.Drawing.Font("Calibri", 11F);
            btnGetLogs.Location = new System.Drawing.Point(10, 8);
            btnGetLogs.Margin = new System.Windows.Forms.Padding(2);
            btnGetLogs.Name = "btnGetLogs";
            btnGetLogs.Size = new System.Drawing.Size(146, 38);
            btnGetLogs.TabIndex = 1;
            btnGetLogs.Text = "Select smsts.log file";
            btnGetLogs.UseVisualStyleBackColor = true;
            btnGetLogs.Click += this.BtnGetLogs_Click;
            // 
            // cbFileDownloads
            // 
            cbFileDownloads.AutoSize = true;
            cbFileDownloads.Font = new System.Drawing.Font("Calibri", 11F);
            cbFileDownloads.Location = new System.Drawing.Point(169, 19);
            cbFileDownloads.Name = "cbFileDownloads";
            cbFileDownloads.Size = new System.Drawing.Size(171, 22);
            cbFileDownloads.TabIndex = 2;
            cbFileDownloads.Text = "Include File Downloads";
            cbFileDownloads.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            richTextBox1.BackColor = System.Drawing.SystemColors.Window;
            richTextBox1.Font = new System.Drawing.Font("Lucida Console", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            richTextBox1.Location = new System.Drawing.Point(10, 49);
            richTextBox1.Margin = new System.Windows.Forms.Padding(2);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.Size = new System.Drawing.Size(1035, 555);
            richTextBox1.TabIndex = 3;
            richTextBox1.Text = "";
            richTextBox1.WordWrap = false;
            richTextBox1.KeyDown += this.RichTextBox1_KeyDown;
            richTextBox1.MouseDown += this.RichTextBox1_MouseDown;
            // 
            // textBox1
            // 
            textBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            textBox1.Font = new System.Drawing.Font("Calibri", 11F);
            textBox1.Location = new System.Drawing.Point(356, 16);
            textBox1.Margin = new System.Windows.Forms.Padding(2);
            textBox1.Name = "textBox1";
            textBox1.Size = new System.Drawing.Size(511, 25);
            textBox1.TabIndex = 5;
            textBox1.TextChanged += this.TextBox1_TextChanged;
            textBox1.KeyDown += this.TextBox1_KeyDown;
            textBox1.KeyPress += this.TextBox1_KeyPress;
            textBox1.KeyUp += this.TextBox1_KeyUp;
            // 
            // btnSearch
            // 
            btnSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnSearch.Enabled = false;
            btnSearch.Font = new System.Drawing.Font("Calibri", 11F);
            btnSearch.Location = new System.Drawing.Point(869, 14);
            btnSearch.Margin = new System.Windows.Forms.Padding(2);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(60, 26);
            btnSearch.TabIndex = 6;
            btnSearch.Text = "Search";
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += this.BtnSearch_Click;
            btnSearch.KeyDown += this.BtnSearch_KeyDown;
            // 
            // btnNext
            // 
            btnNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnNext.Font = new System.Drawing.Font("Calibri", 11F);
            btnNext.Location = new System.Drawing.Point(988, 14);
            btnNext.Margin = new System.Windows.Forms.Padding(2);
            btnNext.Name = "btnNext";
            btnNext.Size = new System.Drawing.Size(53, 26);
            btnNext.TabIndex = 7;
            btnNext.Text = "Next";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += this.BtnNext_Click;
            btnNext.KeyDown += this.BtnNext_KeyDown;
            // 
            // btnPrev
            // 
            btnPrev.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnPrev.Font = new System.Drawing.Font("Calibri", 11F);
            btnPrev.Location = new System.Drawing.Point(933, 14);
            btnPrev.Margin = new System.Windows.Forms.Padding(2);
            btnPrev.Name = "btnPrev";
            btnPrev.Size = new System.Drawing.Size(53, 26);
            btnPrev.TabIndex = 8;
            btnPrev.Text = "Prev";
            btnPrev.UseVisualStyleBackColor = true;
            btnPrev.Click += this.BtnPrev_Click;
            btnPrev.KeyDown += this.BtnPrev_KeyDown;
            // 
            // Form1
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(1052, 615);
            Controls.Add(btnPrev);
            Controls.Add(btnNext);
            Controls.Add(btnSearch);
            Controls.Add(textBox1);
            Controls.Add(richTextBox1);
            Controls.Add(cbFileDownloads);
            Controls.Add(btnGetLogs);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(2);
            MinimumSize = new System.Drawing.Size(688, 513);
            Name = "Form1";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "SMSTS Log File Parser v1.3";
            FormClosing += this.Form1_Closing;
            Load += this.Form1_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnGetLogs;
        private System.Windows.Forms.CheckBox cbFileDownloads;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnPrev;
    }
}
