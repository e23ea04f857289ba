namespace _3S.ElreVia.DeviceEditorSoftMotion
{
    partial class EncoderPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncoderPage));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gbGeneralSettings = new System.Windows.Forms.GroupBox();
            this.cbBitWidth = new System.Windows.Forms.ComboBox();
            this.lBitWidth = new System.Windows.Forms.Label();
            this.gbRotarySettings = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbPositionPeriod = new System.Windows.Forms.TextBox();
            this.rbLinear = new System.Windows.Forms.RadioButton();
            this.rbRotary = new System.Windows.Forms.RadioButton();
            this.gbScaling = new System.Windows.Forms.GroupBox();
            this.cbInvertDir = new System.Windows.Forms.CheckBox();
            this.tbUnits = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbEncoderTurns2 = new System.Windows.Forms.TextBox();
            this.tbEncoderTurns1 = new System.Windows.Forms.TextBox();
            this.tbInc = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.epPositionPeriod = new System.Windows.Forms.ErrorProvider(this.components);
            this.epUnits = new System.Windows.Forms.ErrorProvider(this.components);
            this.epEncoderTurns1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.epEncoderTurns2 = new System.Windows.Forms.ErrorProvider(this.components);
            this.epInc = new System.Windows.Forms.ErrorProvider(this.components);
            this.epInvalidValues = new System.Windows.Forms.ErrorProvider(this.components);
            this.gbMapping = new System.Windows.Forms.GroupBox();
            this.dgvOutputs = new System.Windows.Forms.DataGridView();
            this.dgvInputs = new System.Windows.Forms.DataGridView();
            this.cbAutoMap = new System.Windows.Forms.CheckBox();
            this.lOutputs = new System.Windows.Forms.Label();
            this.lInputs = new System.Windows.Forms.Label();
            this.oc = new OnlineControl();
            this.gbGeneralSettings.SuspendLayout();
            this.gbRotarySettings.SuspendLayout();
            this.gbScaling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epPositionPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epUnits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epEncoderTurns1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epEncoderTurns2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epInc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epInvalidValues)).BeginInit();
            this.gbMapping.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOutputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInputs)).BeginInit();
            this.SuspendLayout();
            // 
            // gbGeneralSettings
            // 
            this.gbGeneralSettings.Controls.Add(this.cbBitWidth);
            this.gbGeneralSettings.Controls.Add(this.lBitWidth);
            this.gbGeneralSettings.Controls.Add(this.gbRotarySettings);
            this.gbGeneralSettings.Controls.Add(this.rbLinear);
            this.gbGeneralSettings.Controls.Add(this.rbRotary);
            resources.ApplyResources(this.gbGeneralSettings, "gbGeneralSettings");
            this.gbGeneralSettings.Name = "gbGeneralSettings";
            this.gbGeneralSettings.TabStop = false;
            // 
            // cbBitWidth
            // 
            this.cbBitWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbBitWidth, "cbBitWidth");
            this.cbBitWidth.Name = "cbBitWidth";
            this.cbBitWidth.SelectedIndexChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // lBitWidth
            // 
            resources.ApplyResources(this.lBitWidth, "lBitWidth");
            this.lBitWidth.Name = "lBitWidth";
            // 
            // gbRotarySettings
            // 
            this.gbRotarySettings.Controls.Add(this.label6);
            this.gbRotarySettings.Controls.Add(this.tbPositionPeriod);
            resources.ApplyResources(this.gbRotarySettings, "gbRotarySettings");
            this.gbRotarySettings.Name = "gbRotarySettings";
            this.gbRotarySettings.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tbPositionPeriod
            // 
            resources.ApplyResources(this.tbPositionPeriod, "tbPositionPeriod");
            this.tbPositionPeriod.Name = "tbPositionPeriod";
            this.tbPositionPeriod.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // rbLinear
            // 
            resources.ApplyResources(this.rbLinear, "rbLinear");
            this.rbLinear.Name = "rbLinear";
            this.rbLinear.CheckedChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // rbRotary
            // 
            resources.ApplyResources(this.rbRotary, "rbRotary");
            this.rbRotary.Name = "rbRotary";
            this.rbRotary.CheckedChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // gbScaling
            // 
            this.gbScaling.Controls.Add(this.cbInvertDir);
            this.gbScaling.Controls.Add(this.tbUnits);
            this.gbScaling.Controls.Add(this.label2);
            this.gbScaling.Controls.Add(this.tbEncoderTurns2);
            this.gbScaling.Controls.Add(this.tbEncoderTurns1);
            this.gbScaling.Controls.Add(this.tbInc);
            this.gbScaling.Controls.Add(this.label1);
            resources.ApplyResources(this.gbScaling, "gbScaling");
            this.gbScaling.Name = "gbScaling";
            this.gbScaling.TabStop = false;
            // 
            // cbInvertDir
            // 
            resources.ApplyResources(this.cbInvertDir, "cbInvertDir");
            this.cbInvertDir.Name = "cbInvertDir";
            this.cbInvertDir.CheckedChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbUnits
            // 
            resources.ApplyResources(this.tbUnits, "tbUnits");
            this.tbUnits.Name = "tbUnits";
            this.tbUnits.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbEncoderTurns2
            // 
            resources.ApplyResources(this.tbEncoderTurns2, "tbEncoderTurns2");
            this.tbEncoderTurns2.Name = "tbEncoderTurns2";
            this.tbEncoderTurns2.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbEncoderTurns1
            // 
            resources.ApplyResources(this.tbEncoderTurns1, "tbEncoderTurns1");
            this.tbEncoderTurns1.Name = "tbEncoderTurns1";
            this.tbEncoderTurns1.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // tbInc
            // 
            resources.ApplyResources(this.tbInc, "tbInc");
            this.tbInc.Name = "tbInc";
            this.tbInc.TextChanged += new System.EventHandler(this._ehDataChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // epPositionPeriod
            // 
            this.epPositionPeriod.ContainerControl = this;
            // 
            // epUnits
            // 
            this.epUnits.ContainerControl = this;
            // 
            // epEncoderTurns1
            // 
            this.epEncoderTurns1.ContainerControl = this;
            // 
            // epEncoderTurns2
            // 
            this.epEncoderTurns2.ContainerControl = this;
            // 
            // epInc
            // 
            this.epInc.ContainerControl = this;
            // 
            // epInvalidValues
            // 
            this.epInvalidValues.ContainerControl = this;
            // 
            // gbMapping
            // 
            this.gbMapping.Controls.Add(this.dgvOutputs);
            this.gbMapping.Controls.Add(this.dgvInputs);
            this.gbMapping.Controls.Add(this.cbAutoMap);
            this.gbMapping.Controls.Add(this.lOutputs);
            this.gbMapping.Controls.Add(this.lInputs);
            resources.ApplyResources(this.gbMapping, "gbMapping");
            this.gbMapping.Name = "gbMapping";
            this.gbMapping.TabStop = false;
            // 
            // dgvOutputs
            // 
            this.dgvOutputs.AllowUserToAddRows = false;
            this.dgvOutputs.AllowUserToDeleteRows = false;
            this.dgvOutputs.AllowUserToResizeRows = false;
            this.dgvOutputs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvOutputs.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvOutputs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvOutputs.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvOutputs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvOutputs.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvOutputs.GridColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.dgvOutputs, "dgvOutputs");
            this.dgvOutputs.MultiSelect = false;
            this.dgvOutputs.Name = "dgvOutputs";
            this.dgvOutputs.RowHeadersVisible = false;
            this.dgvOutputs.RowTemplate.Height = 18;
            this.dgvOutputs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvOutputs.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this._ehMappingTableDataChanged);
            // 
            // dgvInputs
            // 
            this.dgvInputs.AllowUserToAddRows = false;
            this.dgvInputs.AllowUserToDeleteRows = false;
            this.dgvInputs.AllowUserToResizeRows = false;
            this.dgvInputs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvInputs.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvInputs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvInputs.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvInputs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvInputs.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvInputs.GridColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.dgvInputs, "dgvInputs");
            this.dgvInputs.MultiSelect = false;
            this.dgvInputs.Name = "dgvInputs";
            this.dgvInputs.RowHeadersVisible = false;
            this.dgvInputs.RowTemplate.Height = 18;
            this.dgvInputs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvInputs.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this._ehMappingTableDataChanged);
            // 
            // cbAutoMap
            // 
            resources.ApplyResources(this.cbAutoMap, "cbAutoMap");
            this.cbAutoMap.Name = "cbAutoMap";
            this.cbAutoMap.CheckedChanged += new System.EventHandler(this._ehAutomapChanged);
            // 
            // lOutputs
            // 
            resources.ApplyResources(this.lOutputs, "lOutputs");
            this.lOutputs.Name = "lOutputs";
            // 
            // lInputs
            // 
            resources.ApplyResources(this.lInputs, "lInputs");
            this.lInputs.Name = "lInputs";
            // 
            // oc
            // 
            resources.ApplyResources(this.oc, "oc");
            this.oc.Name = "oc";
            this.oc.ShowLinearDrive = false;
            this.oc.ShowRotaryDrive = false;
            // 
            // EncoderPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.oc);
            this.Controls.Add(this.gbMapping);
            this.Controls.Add(this.gbScaling);
            this.Controls.Add(this.gbGeneralSettings);
            this.Name = "EncoderPage";
            this.gbGeneralSettings.ResumeLayout(false);
            this.gbRotarySettings.ResumeLayout(false);
            this.gbRotarySettings.PerformLayout();
            this.gbScaling.ResumeLayout(false);
            this.gbScaling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epPositionPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epUnits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epEncoderTurns1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epEncoderTurns2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epInc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epInvalidValues)).EndInit();
            this.gbMapping.ResumeLayout(false);
            this.gbMapping.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOutputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInputs)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbGeneralSettings;
        private System.Windows.Forms.RadioButton rbLinear;
        private System.Windows.Forms.RadioButton rbRotary;
        private System.Windows.Forms.GroupBox gbRotarySettings;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbPositionPeriod;
        private System.Windows.Forms.GroupBox gbScaling;
        private System.Windows.Forms.CheckBox cbInvertDir;
        private System.Windows.Forms.TextBox tbUnits;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbEncoderTurns2;
        private System.Windows.Forms.TextBox tbEncoderTurns1;
        private System.Windows.Forms.TextBox tbInc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider epPositionPeriod;
        private System.Windows.Forms.ErrorProvider epUnits;
        private System.Windows.Forms.ErrorProvider epEncoderTurns1;
        private System.Windows.Forms.ErrorProvider epEncoderTurns2;
        private System.Windows.Forms.ErrorProvider epInc;
        private System.Windows.Forms.ComboBox cbBitWidth;
        private System.Windows.Forms.Label lBitWidth;
        private System.Windows.Forms.ErrorProvider epInvalidValues;
        private System.Windows.Forms.GroupBox gbMapping;
        private System.Windows.Forms.DataGridView dgvOutputs;
        private System.Windows.Forms.CheckBox cbAutoMap;
        private System.Windows.Forms.Label lOutputs;
        private System.Windows.Forms.Label lInputs;
        private System.Windows.Forms.DataGridView dgvInputs;
        private OnlineControl oc;
    }
}
