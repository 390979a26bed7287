namespace OpcUaTagProvider
{
    partial class FormConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxServers;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.TextBox textBoxRootNodeOrView;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonRootNodeOrView;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown publishRateField;
        private System.Windows.Forms.NumericUpDown groupSizeField;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button AddServer;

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.AddServer = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.groupSizeField = new System.Windows.Forms.NumericUpDown();
            this.publishRateField = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonRootNodeOrView = new System.Windows.Forms.Button();
            this.textBoxRootNodeOrView = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxServers = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupSizeField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.publishRateField)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.AddServer);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.groupSizeField);
            this.groupBox1.Controls.Add(this.publishRateField);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.buttonRootNodeOrView);
            this.groupBox1.Controls.Add(this.textBoxRootNodeOrView);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBoxServers);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(750, 120);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Configuration";
            // 
            // AddServer
            // 
            this.AddServer.Location = new System.Drawing.Point(716, 15);
            this.AddServer.Name = "AddServer";
            this.AddServer.Size = new System.Drawing.Size(30, 20);
            this.AddServer.TabIndex = 20;
            this.AddServer.Text = "+";
            this.AddServer.UseVisualStyleBackColor = true;
            this.AddServer.Click += new System.EventHandler(this.AddServer_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(397, 56);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 19;
            this.label5.Text = "Group size:";
            // 
            // groupSizeField
            // 
            this.groupSizeField.Location = new System.Drawing.Point(461, 52);
            this.groupSizeField.Name = "groupSizeField";
            this.groupSizeField.Size = new System.Drawing.Size(250, 20);
            this.groupSizeField.TabIndex = 14;
            this.groupSizeField.ValueChanged += new System.EventHandler(this.groupSizeField_ValueChanged);
            // 
            // publishRateField
            // 
            this.publishRateField.Location = new System.Drawing.Point(111, 52);
            this.publishRateField.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.publishRateField.Name = "publishRateField";
            this.publishRateField.Size = new System.Drawing.Size(250, 20);
            this.publishRateField.TabIndex = 3;
            this.publishRateField.ValueChanged += new System.EventHandler(this.publishRateField_Changed);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(25, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Publish rate(ms):";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(68, 19);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Server:";
            // 
            // buttonRootNodeOrView
            // 
            this.buttonRootNodeOrView.Location = new System.Drawing.Point(716, 88);
            this.buttonRootNodeOrView.Name = "buttonRootNodeOrView";
            this.buttonRootNodeOrView.Size = new System.Drawing.Size(30, 20);
            this.buttonRootNodeOrView.TabIndex = 6;
            this.buttonRootNodeOrView.Text = "...";
            this.buttonRootNodeOrView.UseVisualStyleBackColor = true;
            this.buttonRootNodeOrView.Click += new System.EventHandler(this.buttonRootNodeOrView_Click);
            // 
            // textBoxRootNodeOrView
            // 
            this.textBoxRootNodeOrView.Location = new System.Drawing.Point(111, 88);
            this.textBoxRootNodeOrView.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxRootNodeOrView.Name = "textBoxRootNodeOrView";
            this.textBoxRootNodeOrView.ReadOnly = true;
            this.textBoxRootNodeOrView.Size = new System.Drawing.Size(600, 20);
            this.textBoxRootNodeOrView.TabIndex = 5;
            this.textBoxRootNodeOrView.TextChanged += new System.EventHandler(this.textBoxRootNodeOrView_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 92);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(97, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Root node or view:";
            // 
            // comboBoxServers
            // 
            this.comboBoxServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxServers.FormattingEnabled = true;
            this.comboBoxServers.Location = new System.Drawing.Point(111, 15);
            this.comboBoxServers.Margin = new System.Windows.Forms.Padding(2);
            this.comboBoxServers.Name = "comboBoxServers";
            this.comboBoxServers.Size = new System.Drawing.Size(600, 21);
            this.comboBoxServers.TabIndex = 2;
            this.comboBoxServers.SelectedIndexChanged += new System.EventHandler(this.comboBoxServers_SelectedIndexChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(596, 134);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(2);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 20);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.Location = new System.Drawing.Point(680, 134);
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(2);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(80, 20);
            this.ButtonCancel.TabIndex = 2;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // FormConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 161);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.Text = "OPC UA Tag Integration";
            this.Load += new System.EventHandler(this.FormConfig_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupSizeField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.publishRateField)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
