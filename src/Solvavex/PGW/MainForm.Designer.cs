namespace Solvavex.PGW
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.connectionTypeCombo = new System.Windows.Forms.ComboBox();
            this.comPortCombo = new System.Windows.Forms.ComboBox();
            this.ipPart1Field = new System.Windows.Forms.TextBox();
            this.ipPart2Field = new System.Windows.Forms.TextBox();
            this.ipPart3Field = new System.Windows.Forms.TextBox();
            this.ipPart4Field = new System.Windows.Forms.TextBox();
            this.checkStatusButton = new System.Windows.Forms.Button();
            this.upgradeButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // connectionTypeCombo
            // 
            this.connectionTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connectionTypeCombo.Items.AddRange(new object[] {
            ConnectionTypes.Interpay,
            ConnectionTypes.Neoleap});
            this.connectionTypeCombo.Location = new System.Drawing.Point(12, 12);
            this.connectionTypeCombo.Name = "connectionTypeCombo";
            this.connectionTypeCombo.Size = new System.Drawing.Size(160, 21);
            this.connectionTypeCombo.TabIndex = 0;
            this.connectionTypeCombo.SelectedIndexChanged += new System.EventHandler(this.connectionTypeCombo_SelectedIndexChanged);
            // 
            // comPortCombo
            // 
            this.comPortCombo.Location = new System.Drawing.Point(188, 12);
            this.comPortCombo.Name = "comPortCombo";
            this.comPortCombo.Size = new System.Drawing.Size(160, 21);
            this.comPortCombo.TabIndex = 1;
            this.comPortCombo.TextChanged += new System.EventHandler(this.comPortCombo_TextChanged);
            // 
            // ipPart1Field
            // 
            this.ipPart1Field.Location = new System.Drawing.Point(12, 48);
            this.ipPart1Field.MaxLength = 3;
            this.ipPart1Field.Name = "ipPart1Field";
            this.ipPart1Field.Size = new System.Drawing.Size(40, 20);
            this.ipPart1Field.TabIndex = 2;
            this.ipPart1Field.TextChanged += new System.EventHandler(this.ipPartField_TextChanged);
            // 
            // ipPart2Field
            // 
            this.ipPart2Field.Location = new System.Drawing.Point(58, 48);
            this.ipPart2Field.MaxLength = 3;
            this.ipPart2Field.Name = "ipPart2Field";
            this.ipPart2Field.Size = new System.Drawing.Size(40, 20);
            this.ipPart2Field.TabIndex = 3;
            this.ipPart2Field.TextChanged += new System.EventHandler(this.ipPartField_TextChanged);
            // 
            // ipPart3Field
            // 
            this.ipPart3Field.Location = new System.Drawing.Point(104, 48);
            this.ipPart3Field.MaxLength = 3;
            this.ipPart3Field.Name = "ipPart3Field";
            this.ipPart3Field.Size = new System.Drawing.Size(40, 20);
            this.ipPart3Field.TabIndex = 4;
            this.ipPart3Field.TextChanged += new System.EventHandler(this.ipPartField_TextChanged);
            // 
            // ipPart4Field
            // 
            this.ipPart4Field.Location = new System.Drawing.Point(150, 48);
            this.ipPart4Field.MaxLength = 3;
            this.ipPart4Field.Name = "ipPart4Field";
            this.ipPart4Field.Size = new System.Drawing.Size(40, 20);
            this.ipPart4Field.TabIndex = 5;
            this.ipPart4Field.TextChanged += new System.EventHandler(this.ipPartField_TextChanged);
            // 
            // checkStatusButton
            // 
            this.checkStatusButton.Enabled = false;
            this.checkStatusButton.Location = new System.Drawing.Point(12, 84);
            this.checkStatusButton.Name = "checkStatusButton";
            this.checkStatusButton.Size = new System.Drawing.Size(160, 28);
            this.checkStatusButton.TabIndex = 6;
            this.checkStatusButton.Text = "Check status";
            this.checkStatusButton.UseVisualStyleBackColor = true;
            this.checkStatusButton.Click += new System.EventHandler(this.checkStatusButton_Click);
            // 
            // upgradeButton
            // 
            this.upgradeButton.Location = new System.Drawing.Point(188, 84);
            this.upgradeButton.Name = "upgradeButton";
            this.upgradeButton.Size = new System.Drawing.Size(160, 28);
            this.upgradeButton.TabIndex = 7;
            this.upgradeButton.Text = "Upgrade";
            this.upgradeButton.UseVisualStyleBackColor = true;
            this.upgradeButton.Click += new System.EventHandler(this.upgradeButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 124);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(336, 40);
            this.statusLabel.TabIndex = 8;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 176);
            this.Controls.Add(this.connectionTypeCombo);
            this.Controls.Add(this.comPortCombo);
            this.Controls.Add(this.ipPart1Field);
            this.Controls.Add(this.ipPart2Field);
            this.Controls.Add(this.ipPart3Field);
            this.Controls.Add(this.ipPart4Field);
            this.Controls.Add(this.checkStatusButton);
            this.Controls.Add(this.upgradeButton);
            this.Controls.Add(this.statusLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Solvavex payment gateway";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox connectionTypeCombo;
        private System.Windows.Forms.ComboBox comPortCombo;
        private System.Windows.Forms.TextBox ipPart1Field;
        private System.Windows.Forms.TextBox ipPart2Field;
        private System.Windows.Forms.TextBox ipPart3Field;
        private System.Windows.Forms.TextBox ipPart4Field;
        private System.Windows.Forms.Button checkStatusButton;
        private System.Windows.Forms.Button upgradeButton;
        private System.Windows.Forms.Label statusLabel;
    }
}
