namespace KeyTokenManager
{
	partial class frmMain
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes resources used by the form.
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

		/// <summary>
		/// The form is laid out in three columns: the certificate lists on the left (the sources),
		/// the copy and delete panel in the middle (the destinations), the token's information,
		/// initialisation and PIN change on the right. The gap between the left column and the
		/// panel is where drawLine* draws its lines. The picture boxes have no art and stay blank.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.gbHard = new System.Windows.Forms.GroupBox();
			this.lvHard = new System.Windows.Forms.ListView();
			this.gbUSB = new KeyTokenInit.GroupBoxEx();
			this.lvUSB = new System.Windows.Forms.ListView();
			this.gbKeyToken = new KeyTokenInit.GroupBoxEx();
			this.lblHSM = new System.Windows.Forms.Label();
			this.lvHSM = new System.Windows.Forms.ListView();
			this.lblBackup = new System.Windows.Forms.Label();
			this.lvBackup = new System.Windows.Forms.ListView();
			this.gbCert = new System.Windows.Forms.GroupBox();
			this.lblCertState = new System.Windows.Forms.Label();
			this.lblTarget = new System.Windows.Forms.Label();
			this.rbHSM = new System.Windows.Forms.RadioButton();
			this.rbBackup = new System.Windows.Forms.RadioButton();
			this.rbUSB = new System.Windows.Forms.RadioButton();
			this.cbDrive = new System.Windows.Forms.ComboBox();
			this.lblCertPW = new System.Windows.Forms.Label();
			this.pnlCertPW = new System.Windows.Forms.Panel();
			this.txtCertPW = new System.Windows.Forms.TextBox();
			this.lblKeyTokenPW = new System.Windows.Forms.Label();
			this.pnlKeyTokenPW = new System.Windows.Forms.Panel();
			this.txtKeyTokenPW = new System.Windows.Forms.TextBox();
			this.btnCopy = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.gbInfo = new KeyTokenInit.GroupBoxEx();
			this.pbKeyToken = new System.Windows.Forms.PictureBox();
			this.pbHSM = new System.Windows.Forms.PictureBox();
			this.pbMSD = new System.Windows.Forms.PictureBox();
			this.pbUSB = new System.Windows.Forms.PictureBox();
			this.lblConnectedModel = new System.Windows.Forms.Label();
			this.lblManufacturerTitle = new System.Windows.Forms.Label();
			this.lblManufacturer = new System.Windows.Forms.Label();
			this.lblModelTitle = new System.Windows.Forms.Label();
			this.lblModel = new System.Windows.Forms.Label();
			this.lblHardwareVersionTitle = new System.Windows.Forms.Label();
			this.lblHardwareVersion = new System.Windows.Forms.Label();
			this.lblFirmwareVersionTitle = new System.Windows.Forms.Label();
			this.lblFirmwareVersion = new System.Windows.Forms.Label();
			this.lblSerialNumberTitle = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.lblStateTitle = new System.Windows.Forms.Label();
			this.lblState = new System.Windows.Forms.Label();
			this.gbInitToken = new KeyTokenInit.GroupBoxEx();
			this.lblLabel = new System.Windows.Forms.Label();
			this.pnlLabel = new System.Windows.Forms.Panel();
			this.txtLabel = new System.Windows.Forms.TextBox();
			this.lblPIN = new System.Windows.Forms.Label();
			this.pnlPIN = new System.Windows.Forms.Panel();
			this.txtPIN = new System.Windows.Forms.TextBox();
			this.lblPINConfirm = new System.Windows.Forms.Label();
			this.pnlPINConfirm = new System.Windows.Forms.Panel();
			this.txtPINConfirm = new System.Windows.Forms.TextBox();
			this.btnInitToken = new System.Windows.Forms.Button();
			this.gbChangePIN = new KeyTokenInit.GroupBoxEx();
			this.lblPINCurrent = new System.Windows.Forms.Label();
			this.pnlPINCurrent = new System.Windows.Forms.Panel();
			this.txtPINCurrent = new System.Windows.Forms.TextBox();
			this.lblPINToBeChanged = new System.Windows.Forms.Label();
			this.pnlPINToBeChanged = new System.Windows.Forms.Panel();
			this.txtPINToBeChanged = new System.Windows.Forms.TextBox();
			this.lblPINToBeChangedConfirm = new System.Windows.Forms.Label();
			this.pnlPINToBeChangedConfirm = new System.Windows.Forms.Panel();
			this.txtPINToBeChangedConfirm = new System.Windows.Forms.TextBox();
			this.btnChangePIN = new System.Windows.Forms.Button();
			this.llblKISA = new System.Windows.Forms.LinkLabel();
			this.btnExit = new System.Windows.Forms.Button();
			this.lblKeyTokenState = new System.Windows.Forms.Label();
			this.tmKeyTokenManager = new System.Windows.Forms.Timer(this.components);
			this.gbHard.SuspendLayout();
			this.gbUSB.SuspendLayout();
			this.gbKeyToken.SuspendLayout();
			this.gbCert.SuspendLayout();
			this.pnlCertPW.SuspendLayout();
			this.pnlKeyTokenPW.SuspendLayout();
			this.gbInfo.SuspendLayout();
			this.gbInitToken.SuspendLayout();
			this.pnlLabel.SuspendLayout();
			this.pnlPIN.SuspendLayout();
			this.pnlPINConfirm.SuspendLayout();
			this.gbChangePIN.SuspendLayout();
			this.pnlPINCurrent.SuspendLayout();
			this.pnlPINToBeChanged.SuspendLayout();
			this.pnlPINToBeChangedConfirm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbKeyToken)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHSM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbMSD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbUSB)).BeginInit();
			this.SuspendLayout();
			// 
			// gbHard
			// 
			this.gbHard.Controls.Add(this.lvHard);
			this.gbHard.Location = new System.Drawing.Point(12, 12);
			this.gbHard.Name = "gbHard";
			this.gbHard.Size = new System.Drawing.Size(440, 160);
			this.gbHard.TabIndex = 0;
			this.gbHard.TabStop = false;
			this.gbHard.Text = "하드 디스크의 공인인증서";
			// 
			// lvHard
			// 
			this.lvHard.CheckBoxes = true;
			this.lvHard.Columns.Add("No", 30);
			this.lvHard.Columns.Add("상태", 40);
			this.lvHard.Columns.Add("폴더", 76);
			this.lvHard.Columns.Add("이름", 80);
			this.lvHard.Columns.Add("구분", 60);
			this.lvHard.Columns.Add("발급기관", 56);
			this.lvHard.Columns.Add("만료일", 72);
			this.lvHard.FullRowSelect = true;
			this.lvHard.Location = new System.Drawing.Point(10, 22);
			this.lvHard.Name = "lvHard";
			this.lvHard.Size = new System.Drawing.Size(420, 128);
			this.lvHard.TabIndex = 0;
			this.lvHard.UseCompatibleStateImageBehavior = false;
			this.lvHard.View = System.Windows.Forms.View.Details;
			this.lvHard.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvHard_ItemChecked);
			// 
			// gbUSB
			// 
			this.gbUSB.Controls.Add(this.lvUSB);
			this.gbUSB.Location = new System.Drawing.Point(12, 180);
			this.gbUSB.Name = "gbUSB";
			this.gbUSB.Size = new System.Drawing.Size(440, 160);
			this.gbUSB.TabIndex = 1;
			this.gbUSB.TabStop = false;
			this.gbUSB.Text = "이동식 디스크의 공인인증서";
			// 
			// lvUSB
			// 
			this.lvUSB.CheckBoxes = true;
			this.lvUSB.Columns.Add("No", 30);
			this.lvUSB.Columns.Add("상태", 40);
			this.lvUSB.Columns.Add("폴더", 76);
			this.lvUSB.Columns.Add("이름", 80);
			this.lvUSB.Columns.Add("구분", 60);
			this.lvUSB.Columns.Add("발급기관", 56);
			this.lvUSB.Columns.Add("만료일", 72);
			this.lvUSB.FullRowSelect = true;
			this.lvUSB.Location = new System.Drawing.Point(10, 22);
			this.lvUSB.Name = "lvUSB";
			this.lvUSB.Size = new System.Drawing.Size(420, 128);
			this.lvUSB.TabIndex = 0;
			this.lvUSB.UseCompatibleStateImageBehavior = false;
			this.lvUSB.View = System.Windows.Forms.View.Details;
			this.lvUSB.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvUSB_ItemChecked);
			// 
			// gbKeyToken
			// 
			this.gbKeyToken.Controls.Add(this.lblHSM);
			this.gbKeyToken.Controls.Add(this.lvHSM);
			this.gbKeyToken.Controls.Add(this.lblBackup);
			this.gbKeyToken.Controls.Add(this.lvBackup);
			this.gbKeyToken.Enabled = false;
			this.gbKeyToken.Location = new System.Drawing.Point(12, 348);
			this.gbKeyToken.Name = "gbKeyToken";
			this.gbKeyToken.Size = new System.Drawing.Size(440, 308);
			this.gbKeyToken.TabIndex = 2;
			this.gbKeyToken.TabStop = false;
			this.gbKeyToken.Text = "KeyToken의 공인인증서";
			// 
			// lblHSM
			// 
			this.lblHSM.AutoSize = true;
			this.lblHSM.Location = new System.Drawing.Point(10, 24);
			this.lblHSM.Name = "lblHSM";
			this.lblHSM.Text = "보안토큰";
			// 
			// lvHSM
			// 
			this.lvHSM.CheckBoxes = true;
			this.lvHSM.Columns.Add("No", 30);
			this.lvHSM.Columns.Add("상태", 40);
			this.lvHSM.Columns.Add("이름", 130);
			this.lvHSM.Columns.Add("구분", 70);
			this.lvHSM.Columns.Add("발급기관", 60);
			this.lvHSM.Columns.Add("만료일", 80);
			this.lvHSM.FullRowSelect = true;
			this.lvHSM.Location = new System.Drawing.Point(10, 42);
			this.lvHSM.Name = "lvHSM";
			this.lvHSM.Size = new System.Drawing.Size(420, 140);
			this.lvHSM.TabIndex = 0;
			this.lvHSM.UseCompatibleStateImageBehavior = false;
			this.lvHSM.View = System.Windows.Forms.View.Details;
			this.lvHSM.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvHSM_ItemChecked);
			// 
			// lblBackup
			// 
			this.lblBackup.AutoSize = true;
			this.lblBackup.Location = new System.Drawing.Point(10, 190);
			this.lblBackup.Name = "lblBackup";
			this.lblBackup.Text = "백업영역";
			// 
			// lvBackup
			// 
			this.lvBackup.CheckBoxes = true;
			this.lvBackup.Columns.Add("No", 30);
			this.lvBackup.Columns.Add("상태", 40);
			this.lvBackup.Columns.Add("이름", 110);
			this.lvBackup.Columns.Add("구분", 70);
			this.lvBackup.Columns.Add("발급기관", 60);
			this.lvBackup.Columns.Add("만료일", 80);
			this.lvBackup.Columns.Add("RA", 20);
			this.lvBackup.FullRowSelect = true;
			this.lvBackup.Location = new System.Drawing.Point(10, 208);
			this.lvBackup.Name = "lvBackup";
			this.lvBackup.Size = new System.Drawing.Size(420, 88);
			this.lvBackup.TabIndex = 1;
			this.lvBackup.UseCompatibleStateImageBehavior = false;
			this.lvBackup.View = System.Windows.Forms.View.Details;
			this.lvBackup.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvBackup_ItemChecked);
			// 
			// gbCert
			// 
			this.gbCert.Controls.Add(this.lblCertState);
			this.gbCert.Controls.Add(this.lblTarget);
			this.gbCert.Controls.Add(this.rbHSM);
			this.gbCert.Controls.Add(this.rbBackup);
			this.gbCert.Controls.Add(this.rbUSB);
			this.gbCert.Controls.Add(this.cbDrive);
			this.gbCert.Controls.Add(this.lblCertPW);
			this.gbCert.Controls.Add(this.pnlCertPW);
			this.gbCert.Controls.Add(this.lblKeyTokenPW);
			this.gbCert.Controls.Add(this.pnlKeyTokenPW);
			this.gbCert.Controls.Add(this.btnCopy);
			this.gbCert.Controls.Add(this.btnDelete);
			this.gbCert.Location = new System.Drawing.Point(512, 12);
			this.gbCert.Name = "gbCert";
			this.gbCert.Size = new System.Drawing.Size(250, 644);
			this.gbCert.TabIndex = 3;
			this.gbCert.TabStop = false;
			this.gbCert.Text = "공인인증서 복사 / 삭제";
			// 
			// lblCertState
			// 
			this.lblCertState.Location = new System.Drawing.Point(10, 24);
			this.lblCertState.Name = "lblCertState";
			this.lblCertState.Size = new System.Drawing.Size(230, 150);
			// 
			// lblTarget
			// 
			this.lblTarget.AutoSize = true;
			this.lblTarget.Location = new System.Drawing.Point(10, 186);
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.Text = "복사할 위치";
			// 
			// rbHSM
			// 
			this.rbHSM.AutoSize = true;
			this.rbHSM.Location = new System.Drawing.Point(20, 210);
			this.rbHSM.Name = "rbHSM";
			this.rbHSM.TabIndex = 0;
			this.rbHSM.Text = "보안토큰";
			this.rbHSM.Click += new System.EventHandler(this.rbHSM_Click);
			// 
			// rbBackup
			// 
			this.rbBackup.AutoSize = true;
			this.rbBackup.Location = new System.Drawing.Point(20, 240);
			this.rbBackup.Name = "rbBackup";
			this.rbBackup.TabIndex = 1;
			this.rbBackup.Text = "백업영역";
			this.rbBackup.Click += new System.EventHandler(this.rbBackup_Click);
			// 
			// rbUSB
			// 
			this.rbUSB.AutoSize = true;
			this.rbUSB.Location = new System.Drawing.Point(20, 270);
			this.rbUSB.Name = "rbUSB";
			this.rbUSB.TabIndex = 2;
			this.rbUSB.Text = "이동식 디스크";
			this.rbUSB.Click += new System.EventHandler(this.rbUSB_Click);
			// 
			// cbDrive
			// 
			this.cbDrive.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDrive.Location = new System.Drawing.Point(140, 268);
			this.cbDrive.Name = "cbDrive";
			this.cbDrive.Size = new System.Drawing.Size(100, 21);
			this.cbDrive.TabIndex = 3;
			// 
			// lblCertPW
			// 
			this.lblCertPW.AutoSize = true;
			this.lblCertPW.Location = new System.Drawing.Point(10, 316);
			this.lblCertPW.Name = "lblCertPW";
			this.lblCertPW.Text = "공인인증서 비밀번호";
			// 
			// pnlCertPW
			// 
			this.pnlCertPW.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlCertPW.Controls.Add(this.txtCertPW);
			this.pnlCertPW.Location = new System.Drawing.Point(10, 336);
			this.pnlCertPW.Name = "pnlCertPW";
			this.pnlCertPW.Size = new System.Drawing.Size(230, 24);
			// 
			// txtCertPW
			// 
			this.txtCertPW.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtCertPW.Location = new System.Drawing.Point(4, 4);
			this.txtCertPW.Name = "txtCertPW";
			this.txtCertPW.PasswordChar = '*';
			this.txtCertPW.Size = new System.Drawing.Size(220, 14);
			this.txtCertPW.TabIndex = 4;
			this.txtCertPW.Enter += new System.EventHandler(this.txtCertPW_Enter);
			this.txtCertPW.Leave += new System.EventHandler(this.txtCertPW_Leave);
			this.txtCertPW.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtCertPW_PreviewKeyDown);
			// 
			// lblKeyTokenPW
			// 
			this.lblKeyTokenPW.AutoSize = true;
			this.lblKeyTokenPW.Location = new System.Drawing.Point(10, 372);
			this.lblKeyTokenPW.Name = "lblKeyTokenPW";
			this.lblKeyTokenPW.Text = "KeyToken 비밀번호";
			// 
			// pnlKeyTokenPW
			// 
			this.pnlKeyTokenPW.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlKeyTokenPW.Controls.Add(this.txtKeyTokenPW);
			this.pnlKeyTokenPW.Location = new System.Drawing.Point(10, 392);
			this.pnlKeyTokenPW.Name = "pnlKeyTokenPW";
			this.pnlKeyTokenPW.Size = new System.Drawing.Size(230, 24);
			// 
			// txtKeyTokenPW
			// 
			this.txtKeyTokenPW.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtKeyTokenPW.Location = new System.Drawing.Point(4, 4);
			this.txtKeyTokenPW.Name = "txtKeyTokenPW";
			this.txtKeyTokenPW.PasswordChar = '*';
			this.txtKeyTokenPW.Size = new System.Drawing.Size(220, 14);
			this.txtKeyTokenPW.TabIndex = 5;
			this.txtKeyTokenPW.Enter += new System.EventHandler(this.txtKeyTokenPW_Enter);
			this.txtKeyTokenPW.Leave += new System.EventHandler(this.txtKeyTokenPW_Leave);
			this.txtKeyTokenPW.TextChanged += new System.EventHandler(this.txtKeyTokenPW_TextChanged);
			this.txtKeyTokenPW.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtKeyTokenPW_PreviewKeyDown);
			this.txtKeyTokenPW.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtKeyTokenPW_KeyDown);
			// 
			// btnCopy
			// 
			this.btnCopy.Location = new System.Drawing.Point(10, 436);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(110, 30);
			this.btnCopy.TabIndex = 6;
			this.btnCopy.Text = "복사";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(130, 436);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(110, 30);
			this.btnDelete.TabIndex = 7;
			this.btnDelete.Text = "삭제";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// gbInfo
			// 
			this.gbInfo.Controls.Add(this.pbKeyToken);
			this.gbInfo.Controls.Add(this.pbHSM);
			this.gbInfo.Controls.Add(this.pbMSD);
			this.gbInfo.Controls.Add(this.pbUSB);
			this.gbInfo.Controls.Add(this.lblConnectedModel);
			this.gbInfo.Controls.Add(this.lblManufacturerTitle);
			this.gbInfo.Controls.Add(this.lblManufacturer);
			this.gbInfo.Controls.Add(this.lblModelTitle);
			this.gbInfo.Controls.Add(this.lblModel);
			this.gbInfo.Controls.Add(this.lblHardwareVersionTitle);
			this.gbInfo.Controls.Add(this.lblHardwareVersion);
			this.gbInfo.Controls.Add(this.lblFirmwareVersionTitle);
			this.gbInfo.Controls.Add(this.lblFirmwareVersion);
			this.gbInfo.Controls.Add(this.lblSerialNumberTitle);
			this.gbInfo.Controls.Add(this.lblSerialNumber);
			this.gbInfo.Controls.Add(this.lblStateTitle);
			this.gbInfo.Controls.Add(this.lblState);
			this.gbInfo.Enabled = false;
			this.gbInfo.Location = new System.Drawing.Point(772, 12);
			this.gbInfo.Name = "gbInfo";
			this.gbInfo.Size = new System.Drawing.Size(240, 262);
			this.gbInfo.TabIndex = 4;
			this.gbInfo.TabStop = false;
			this.gbInfo.Text = "KeyToken 정보";
			// 
			// pbKeyToken
			// 
			this.pbKeyToken.Location = new System.Drawing.Point(10, 22);
			this.pbKeyToken.Name = "pbKeyToken";
			this.pbKeyToken.Size = new System.Drawing.Size(220, 70);
			this.pbKeyToken.TabStop = false;
			// 
			// pbHSM
			// 
			this.pbHSM.Location = new System.Drawing.Point(10, 22);
			this.pbHSM.Name = "pbHSM";
			this.pbHSM.Size = new System.Drawing.Size(220, 70);
			this.pbHSM.TabStop = false;
			this.pbHSM.Visible = false;
			// 
			// pbMSD
			// 
			this.pbMSD.Location = new System.Drawing.Point(10, 22);
			this.pbMSD.Name = "pbMSD";
			this.pbMSD.Size = new System.Drawing.Size(220, 70);
			this.pbMSD.TabStop = false;
			this.pbMSD.Visible = false;
			// 
			// pbUSB
			// 
			this.pbUSB.Location = new System.Drawing.Point(10, 22);
			this.pbUSB.Name = "pbUSB";
			this.pbUSB.Size = new System.Drawing.Size(220, 70);
			this.pbUSB.TabStop = false;
			this.pbUSB.Visible = false;
			// 
			// lblConnectedModel
			// 
			this.lblConnectedModel.Location = new System.Drawing.Point(10, 94);
			this.lblConnectedModel.Name = "lblConnectedModel";
			this.lblConnectedModel.Size = new System.Drawing.Size(220, 18);
			this.lblConnectedModel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblConnectedModel.Visible = false;
			// 
			// lblManufacturerTitle
			// 
			this.lblManufacturerTitle.Location = new System.Drawing.Point(10, 118);
			this.lblManufacturerTitle.Name = "lblManufacturerTitle";
			this.lblManufacturerTitle.Size = new System.Drawing.Size(90, 18);
			this.lblManufacturerTitle.Text = "제조사";
			// 
			// lblManufacturer
			// 
			this.lblManufacturer.Location = new System.Drawing.Point(100, 118);
			this.lblManufacturer.Name = "lblManufacturer";
			this.lblManufacturer.Size = new System.Drawing.Size(130, 18);
			// 
			// lblModelTitle
			// 
			this.lblModelTitle.Location = new System.Drawing.Point(10, 140);
			this.lblModelTitle.Name = "lblModelTitle";
			this.lblModelTitle.Size = new System.Drawing.Size(90, 18);
			this.lblModelTitle.Text = "모델";
			// 
			// lblModel
			// 
			this.lblModel.Location = new System.Drawing.Point(100, 140);
			this.lblModel.Name = "lblModel";
			this.lblModel.Size = new System.Drawing.Size(130, 18);
			// 
			// lblHardwareVersionTitle
			// 
			this.lblHardwareVersionTitle.Location = new System.Drawing.Point(10, 162);
			this.lblHardwareVersionTitle.Name = "lblHardwareVersionTitle";
			this.lblHardwareVersionTitle.Size = new System.Drawing.Size(90, 18);
			this.lblHardwareVersionTitle.Text = "하드웨어 버전";
			// 
			// lblHardwareVersion
			// 
			this.lblHardwareVersion.Location = new System.Drawing.Point(100, 162);
			this.lblHardwareVersion.Name = "lblHardwareVersion";
			this.lblHardwareVersion.Size = new System.Drawing.Size(130, 18);
			// 
			// lblFirmwareVersionTitle
			// 
			this.lblFirmwareVersionTitle.Location = new System.Drawing.Point(10, 184);
			this.lblFirmwareVersionTitle.Name = "lblFirmwareVersionTitle";
			this.lblFirmwareVersionTitle.Size = new System.Drawing.Size(90, 18);
			this.lblFirmwareVersionTitle.Text = "펌웨어 버전";
			// 
			// lblFirmwareVersion
			// 
			this.lblFirmwareVersion.Location = new System.Drawing.Point(100, 184);
			this.lblFirmwareVersion.Name = "lblFirmwareVersion";
			this.lblFirmwareVersion.Size = new System.Drawing.Size(130, 18);
			// 
			// lblSerialNumberTitle
			// 
			this.lblSerialNumberTitle.Location = new System.Drawing.Point(10, 206);
			this.lblSerialNumberTitle.Name = "lblSerialNumberTitle";
			this.lblSerialNumberTitle.Size = new System.Drawing.Size(90, 18);
			this.lblSerialNumberTitle.Text = "일련번호";
			// 
			// lblSerialNumber
			// 
			this.lblSerialNumber.Location = new System.Drawing.Point(100, 206);
			this.lblSerialNumber.Name = "lblSerialNumber";
			this.lblSerialNumber.Size = new System.Drawing.Size(130, 18);
			// 
			// lblStateTitle
			// 
			this.lblStateTitle.Location = new System.Drawing.Point(10, 228);
			this.lblStateTitle.Name = "lblStateTitle";
			this.lblStateTitle.Size = new System.Drawing.Size(90, 18);
			this.lblStateTitle.Text = "상태";
			// 
			// lblState
			// 
			this.lblState.Location = new System.Drawing.Point(100, 228);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(130, 30);
			// 
			// gbInitToken
			// 
			this.gbInitToken.Controls.Add(this.lblLabel);
			this.gbInitToken.Controls.Add(this.pnlLabel);
			this.gbInitToken.Controls.Add(this.lblPIN);
			this.gbInitToken.Controls.Add(this.pnlPIN);
			this.gbInitToken.Controls.Add(this.lblPINConfirm);
			this.gbInitToken.Controls.Add(this.pnlPINConfirm);
			this.gbInitToken.Controls.Add(this.btnInitToken);
			this.gbInitToken.Enabled = false;
			this.gbInitToken.Location = new System.Drawing.Point(772, 282);
			this.gbInitToken.Name = "gbInitToken";
			this.gbInitToken.Size = new System.Drawing.Size(240, 158);
			this.gbInitToken.TabIndex = 5;
			this.gbInitToken.TabStop = false;
			this.gbInitToken.Text = "KeyToken 초기화";
			// 
			// lblLabel
			// 
			this.lblLabel.Location = new System.Drawing.Point(10, 28);
			this.lblLabel.Name = "lblLabel";
			this.lblLabel.Size = new System.Drawing.Size(90, 18);
			this.lblLabel.Text = "라벨";
			// 
			// pnlLabel
			// 
			this.pnlLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlLabel.Controls.Add(this.txtLabel);
			this.pnlLabel.Location = new System.Drawing.Point(100, 24);
			this.pnlLabel.Name = "pnlLabel";
			this.pnlLabel.Size = new System.Drawing.Size(130, 24);
			// 
			// txtLabel
			// 
			this.txtLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtLabel.Location = new System.Drawing.Point(4, 4);
			this.txtLabel.Name = "txtLabel";
			this.txtLabel.Size = new System.Drawing.Size(120, 14);
			this.txtLabel.TabIndex = 0;
			this.txtLabel.Enter += new System.EventHandler(this.txtLabel_Enter);
			this.txtLabel.Leave += new System.EventHandler(this.txtLabel_Leave);
			this.txtLabel.TextChanged += new System.EventHandler(this.txtLabel_TextChanged);
			this.txtLabel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtLabel_PreviewKeyDown);
			// 
			// lblPIN
			// 
			this.lblPIN.Location = new System.Drawing.Point(10, 58);
			this.lblPIN.Name = "lblPIN";
			this.lblPIN.Size = new System.Drawing.Size(90, 18);
			this.lblPIN.Text = "비밀번호";
			// 
			// pnlPIN
			// 
			this.pnlPIN.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPIN.Controls.Add(this.txtPIN);
			this.pnlPIN.Location = new System.Drawing.Point(100, 54);
			this.pnlPIN.Name = "pnlPIN";
			this.pnlPIN.Size = new System.Drawing.Size(130, 24);
			// 
			// txtPIN
			// 
			this.txtPIN.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPIN.Location = new System.Drawing.Point(4, 4);
			this.txtPIN.Name = "txtPIN";
			this.txtPIN.PasswordChar = '*';
			this.txtPIN.Size = new System.Drawing.Size(120, 14);
			this.txtPIN.TabIndex = 1;
			this.txtPIN.Enter += new System.EventHandler(this.txtPIN_Enter);
			this.txtPIN.Leave += new System.EventHandler(this.txtPIN_Leave);
			this.txtPIN.TextChanged += new System.EventHandler(this.txtPIN_TextChanged);
			this.txtPIN.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtPIN_PreviewKeyDown);
			// 
			// lblPINConfirm
			// 
			this.lblPINConfirm.Location = new System.Drawing.Point(10, 88);
			this.lblPINConfirm.Name = "lblPINConfirm";
			this.lblPINConfirm.Size = new System.Drawing.Size(90, 18);
			this.lblPINConfirm.Text = "비밀번호 확인";
			// 
			// pnlPINConfirm
			// 
			this.pnlPINConfirm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPINConfirm.Controls.Add(this.txtPINConfirm);
			this.pnlPINConfirm.Location = new System.Drawing.Point(100, 84);
			this.pnlPINConfirm.Name = "pnlPINConfirm";
			this.pnlPINConfirm.Size = new System.Drawing.Size(130, 24);
			// 
			// txtPINConfirm
			// 
			this.txtPINConfirm.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPINConfirm.Location = new System.Drawing.Point(4, 4);
			this.txtPINConfirm.Name = "txtPINConfirm";
			this.txtPINConfirm.PasswordChar = '*';
			this.txtPINConfirm.Size = new System.Drawing.Size(120, 14);
			this.txtPINConfirm.TabIndex = 2;
			this.txtPINConfirm.Enter += new System.EventHandler(this.txtPINConfirm_Enter);
			this.txtPINConfirm.Leave += new System.EventHandler(this.txtPINConfirm_Leave);
			this.txtPINConfirm.TextChanged += new System.EventHandler(this.txtPINConfirm_TextChanged);
			this.txtPINConfirm.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtPINConfirm_PreviewKeyDown);
			this.txtPINConfirm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPINConfirm_KeyDown);
			// 
			// btnInitToken
			// 
			this.btnInitToken.Location = new System.Drawing.Point(100, 118);
			this.btnInitToken.Name = "btnInitToken";
			this.btnInitToken.Size = new System.Drawing.Size(130, 30);
			this.btnInitToken.TabIndex = 3;
			this.btnInitToken.Text = "초기화";
			this.btnInitToken.Click += new System.EventHandler(this.btnInitToken_Click);
			this.btnInitToken.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnInitToken_PreviewKeyDown);
			// 
			// gbChangePIN
			// 
			this.gbChangePIN.Controls.Add(this.lblPINCurrent);
			this.gbChangePIN.Controls.Add(this.pnlPINCurrent);
			this.gbChangePIN.Controls.Add(this.lblPINToBeChanged);
			this.gbChangePIN.Controls.Add(this.pnlPINToBeChanged);
			this.gbChangePIN.Controls.Add(this.lblPINToBeChangedConfirm);
			this.gbChangePIN.Controls.Add(this.pnlPINToBeChangedConfirm);
			this.gbChangePIN.Controls.Add(this.btnChangePIN);
			this.gbChangePIN.Enabled = false;
			this.gbChangePIN.Location = new System.Drawing.Point(772, 448);
			this.gbChangePIN.Name = "gbChangePIN";
			this.gbChangePIN.Size = new System.Drawing.Size(240, 158);
			this.gbChangePIN.TabIndex = 6;
			this.gbChangePIN.TabStop = false;
			this.gbChangePIN.Text = "KeyToken 비밀번호 변경";
			// 
			// lblPINCurrent
			// 
			this.lblPINCurrent.Location = new System.Drawing.Point(10, 28);
			this.lblPINCurrent.Name = "lblPINCurrent";
			this.lblPINCurrent.Size = new System.Drawing.Size(90, 18);
			this.lblPINCurrent.Text = "현재 비밀번호";
			// 
			// pnlPINCurrent
			// 
			this.pnlPINCurrent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPINCurrent.Controls.Add(this.txtPINCurrent);
			this.pnlPINCurrent.Location = new System.Drawing.Point(100, 24);
			this.pnlPINCurrent.Name = "pnlPINCurrent";
			this.pnlPINCurrent.Size = new System.Drawing.Size(130, 24);
			// 
			// txtPINCurrent
			// 
			this.txtPINCurrent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPINCurrent.Location = new System.Drawing.Point(4, 4);
			this.txtPINCurrent.Name = "txtPINCurrent";
			this.txtPINCurrent.PasswordChar = '*';
			this.txtPINCurrent.Size = new System.Drawing.Size(120, 14);
			this.txtPINCurrent.TabIndex = 0;
			this.txtPINCurrent.Enter += new System.EventHandler(this.txtPINCurrent_Enter);
			this.txtPINCurrent.Leave += new System.EventHandler(this.txtPINCurrent_Leave);
			this.txtPINCurrent.TextChanged += new System.EventHandler(this.txtPINCurrent_TextChanged);
			this.txtPINCurrent.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtPINCurrent_PreviewKeyDown);
			// 
			// lblPINToBeChanged
			// 
			this.lblPINToBeChanged.Location = new System.Drawing.Point(10, 58);
			this.lblPINToBeChanged.Name = "lblPINToBeChanged";
			this.lblPINToBeChanged.Size = new System.Drawing.Size(90, 18);
			this.lblPINToBeChanged.Text = "새 비밀번호";
			// 
			// pnlPINToBeChanged
			// 
			this.pnlPINToBeChanged.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPINToBeChanged.Controls.Add(this.txtPINToBeChanged);
			this.pnlPINToBeChanged.Location = new System.Drawing.Point(100, 54);
			this.pnlPINToBeChanged.Name = "pnlPINToBeChanged";
			this.pnlPINToBeChanged.Size = new System.Drawing.Size(130, 24);
			// 
			// txtPINToBeChanged
			// 
			this.txtPINToBeChanged.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPINToBeChanged.Location = new System.Drawing.Point(4, 4);
			this.txtPINToBeChanged.Name = "txtPINToBeChanged";
			this.txtPINToBeChanged.PasswordChar = '*';
			this.txtPINToBeChanged.Size = new System.Drawing.Size(120, 14);
			this.txtPINToBeChanged.TabIndex = 1;
			this.txtPINToBeChanged.Enter += new System.EventHandler(this.txtPINToBeChanged_Enter);
			this.txtPINToBeChanged.Leave += new System.EventHandler(this.txtPINToBeChanged_Leave);
			this.txtPINToBeChanged.TextChanged += new System.EventHandler(this.txtPINToBeChanged_TextChanged);
			this.txtPINToBeChanged.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtPINToBeChanged_PreviewKeyDown);
			// 
			// lblPINToBeChangedConfirm
			// 
			this.lblPINToBeChangedConfirm.Location = new System.Drawing.Point(10, 88);
			this.lblPINToBeChangedConfirm.Name = "lblPINToBeChangedConfirm";
			this.lblPINToBeChangedConfirm.Size = new System.Drawing.Size(90, 18);
			this.lblPINToBeChangedConfirm.Text = "새 비밀번호 확인";
			// 
			// pnlPINToBeChangedConfirm
			// 
			this.pnlPINToBeChangedConfirm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPINToBeChangedConfirm.Controls.Add(this.txtPINToBeChangedConfirm);
			this.pnlPINToBeChangedConfirm.Location = new System.Drawing.Point(100, 84);
			this.pnlPINToBeChangedConfirm.Name = "pnlPINToBeChangedConfirm";
			this.pnlPINToBeChangedConfirm.Size = new System.Drawing.Size(130, 24);
			// 
			// txtPINToBeChangedConfirm
			// 
			this.txtPINToBeChangedConfirm.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPINToBeChangedConfirm.Location = new System.Drawing.Point(4, 4);
			this.txtPINToBeChangedConfirm.Name = "txtPINToBeChangedConfirm";
			this.txtPINToBeChangedConfirm.PasswordChar = '*';
			this.txtPINToBeChangedConfirm.Size = new System.Drawing.Size(120, 14);
			this.txtPINToBeChangedConfirm.TabIndex = 2;
			this.txtPINToBeChangedConfirm.Enter += new System.EventHandler(this.txtPINToBeChangedConfirm_Enter);
			this.txtPINToBeChangedConfirm.Leave += new System.EventHandler(this.txtPINToBeChangedConfirm_Leave);
			this.txtPINToBeChangedConfirm.TextChanged += new System.EventHandler(this.txtPINToBeChangedConfirm_TextChanged);
			this.txtPINToBeChangedConfirm.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtPINToBeChangedConfirm_PreviewKeyDown);
			this.txtPINToBeChangedConfirm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPINToBeChangedConfirm_KeyDown);
			// 
			// btnChangePIN
			// 
			this.btnChangePIN.Location = new System.Drawing.Point(100, 118);
			this.btnChangePIN.Name = "btnChangePIN";
			this.btnChangePIN.Size = new System.Drawing.Size(130, 30);
			this.btnChangePIN.TabIndex = 3;
			this.btnChangePIN.Text = "비밀번호 변경";
			this.btnChangePIN.Click += new System.EventHandler(this.btnChangePIN_Click);
			this.btnChangePIN.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnChangePIN_PreviewKeyDown);
			// 
			// llblKISA
			// 
			this.llblKISA.AutoSize = true;
			this.llblKISA.Location = new System.Drawing.Point(772, 626);
			this.llblKISA.Name = "llblKISA";
			this.llblKISA.TabIndex = 7;
			this.llblKISA.TabStop = true;
			this.llblKISA.Text = "KISA 전자서명인증관리센터";
			this.llblKISA.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblKISA_LinkClicked);
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(932, 618);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(80, 30);
			this.btnExit.TabIndex = 8;
			this.btnExit.Text = "종료";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			this.btnExit.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.btnExit_PreviewKeyDown);
			// 
			// lblKeyTokenState
			// 
			this.lblKeyTokenState.Location = new System.Drawing.Point(12, 664);
			this.lblKeyTokenState.Name = "lblKeyTokenState";
			this.lblKeyTokenState.Size = new System.Drawing.Size(1000, 18);
			// 
			// tmKeyTokenManager
			// 
			this.tmKeyTokenManager.Enabled = true;
			this.tmKeyTokenManager.Interval = 1000;
			this.tmKeyTokenManager.Tick += new System.EventHandler(this.tmKeyTokenManager_Tick);
			// 
			// frmMain
			// 
			this.ClientSize = new System.Drawing.Size(1024, 690);
			this.Controls.Add(this.gbHard);
			this.Controls.Add(this.gbUSB);
			this.Controls.Add(this.gbKeyToken);
			this.Controls.Add(this.gbCert);
			this.Controls.Add(this.gbInfo);
			this.Controls.Add(this.gbInitToken);
			this.Controls.Add(this.gbChangePIN);
			this.Controls.Add(this.llblKISA);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.lblKeyTokenState);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "KeyToken Manager";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMain_Paint);
			this.gbHard.ResumeLayout(false);
			this.gbUSB.ResumeLayout(false);
			this.gbKeyToken.ResumeLayout(false);
			this.gbKeyToken.PerformLayout();
			this.gbCert.ResumeLayout(false);
			this.gbCert.PerformLayout();
			this.pnlCertPW.ResumeLayout(false);
			this.pnlCertPW.PerformLayout();
			this.pnlKeyTokenPW.ResumeLayout(false);
			this.pnlKeyTokenPW.PerformLayout();
			this.gbInfo.ResumeLayout(false);
			this.gbInitToken.ResumeLayout(false);
			this.pnlLabel.ResumeLayout(false);
			this.pnlLabel.PerformLayout();
			this.pnlPIN.ResumeLayout(false);
			this.pnlPIN.PerformLayout();
			this.pnlPINConfirm.ResumeLayout(false);
			this.pnlPINConfirm.PerformLayout();
			this.gbChangePIN.ResumeLayout(false);
			this.pnlPINCurrent.ResumeLayout(false);
			this.pnlPINCurrent.PerformLayout();
			this.pnlPINToBeChanged.ResumeLayout(false);
			this.pnlPINToBeChanged.PerformLayout();
			this.pnlPINToBeChangedConfirm.ResumeLayout(false);
			this.pnlPINToBeChangedConfirm.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbKeyToken)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHSM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbMSD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbUSB)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.GroupBox gbHard;
		private System.Windows.Forms.ListView lvHard;
		private KeyTokenInit.GroupBoxEx gbUSB;
		private System.Windows.Forms.ListView lvUSB;
		private KeyTokenInit.GroupBoxEx gbKeyToken;
		private System.Windows.Forms.Label lblHSM;
		private System.Windows.Forms.ListView lvHSM;
		private System.Windows.Forms.Label lblBackup;
		private System.Windows.Forms.ListView lvBackup;
		private System.Windows.Forms.GroupBox gbCert;
		private System.Windows.Forms.Label lblCertState;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.RadioButton rbHSM;
		private System.Windows.Forms.RadioButton rbBackup;
		private System.Windows.Forms.RadioButton rbUSB;
		private System.Windows.Forms.ComboBox cbDrive;
		private System.Windows.Forms.Label lblCertPW;
		private System.Windows.Forms.Panel pnlCertPW;
		private System.Windows.Forms.TextBox txtCertPW;
		private System.Windows.Forms.Label lblKeyTokenPW;
		private System.Windows.Forms.Panel pnlKeyTokenPW;
		private System.Windows.Forms.TextBox txtKeyTokenPW;
		private System.Windows.Forms.Button btnCopy;
		private System.Windows.Forms.Button btnDelete;
		private KeyTokenInit.GroupBoxEx gbInfo;
		private System.Windows.Forms.PictureBox pbKeyToken;
		private System.Windows.Forms.PictureBox pbHSM;
		private System.Windows.Forms.PictureBox pbMSD;
		private System.Windows.Forms.PictureBox pbUSB;
		private System.Windows.Forms.Label lblConnectedModel;
		private System.Windows.Forms.Label lblManufacturerTitle;
		private System.Windows.Forms.Label lblManufacturer;
		private System.Windows.Forms.Label lblModelTitle;
		private System.Windows.Forms.Label lblModel;
		private System.Windows.Forms.Label lblHardwareVersionTitle;
		private System.Windows.Forms.Label lblHardwareVersion;
		private System.Windows.Forms.Label lblFirmwareVersionTitle;
		private System.Windows.Forms.Label lblFirmwareVersion;
		private System.Windows.Forms.Label lblSerialNumberTitle;
		private System.Windows.Forms.Label lblSerialNumber;
		private System.Windows.Forms.Label lblStateTitle;
		private System.Windows.Forms.Label lblState;
		private KeyTokenInit.GroupBoxEx gbInitToken;
		private System.Windows.Forms.Label lblLabel;
		private System.Windows.Forms.Panel pnlLabel;
		private System.Windows.Forms.TextBox txtLabel;
		private System.Windows.Forms.Label lblPIN;
		private System.Windows.Forms.Panel pnlPIN;
		private System.Windows.Forms.TextBox txtPIN;
		private System.Windows.Forms.Label lblPINConfirm;
		private System.Windows.Forms.Panel pnlPINConfirm;
		private System.Windows.Forms.TextBox txtPINConfirm;
		private System.Windows.Forms.Button btnInitToken;
		private KeyTokenInit.GroupBoxEx gbChangePIN;
		private System.Windows.Forms.Label lblPINCurrent;
		private System.Windows.Forms.Panel pnlPINCurrent;
		private System.Windows.Forms.TextBox txtPINCurrent;
		private System.Windows.Forms.Label lblPINToBeChanged;
		private System.Windows.Forms.Panel pnlPINToBeChanged;
		private System.Windows.Forms.TextBox txtPINToBeChanged;
		private System.Windows.Forms.Label lblPINToBeChangedConfirm;
		private System.Windows.Forms.Panel pnlPINToBeChangedConfirm;
		private System.Windows.Forms.TextBox txtPINToBeChangedConfirm;
		private System.Windows.Forms.Button btnChangePIN;
		private System.Windows.Forms.LinkLabel llblKISA;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Label lblKeyTokenState;
		private System.Windows.Forms.Timer tmKeyTokenManager;
	}
}
