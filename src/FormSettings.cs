/*
 * A settings window that shows the values held in the shared WorkRest instance and a QR code for
 * the current user, then writes the edited values back. On load, the trackbars and checkboxes are
 * filled from workRest, the IPC client is connected, and the user id and key it returns are packed
 * into a JSON string that is drawn as a QR image. Apply copies the controls back into workRest.
 * For an administrator, it also installs or removes the service, then resets the rest cycle and
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LitJson;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace AutoPasswd {
	/// <summary>
	///     Settings Form
	/// </summary>
	public class FormSettings : Form {
		private const    string  AutoPasswdServiceName = "AutoPasswdService";
		public           bool    IsAdmin;
		private          IContainer components;
		private          PictureBox   pictureBoxQrCode;
		private          Label        labelUserIdName;
		private          Label        labelUserIdValue;
		private          GroupBox     groupBoxWorkRest;
		private          TrackBar     trackBarWorkTime;
		private          Button       buttonApply;
		private          CheckBox     checkBoxScreenLock;
		private          Label        labelRest;
		private          Label        labelWork;
		private          TrackBar     trackBarRestTime;
		private          TextBox      textBoxRest;
		private          TextBox      textBoxWork;
		private          CheckBox     checkBoxEnableRest;
		/// <summary>
		/// The settings object comes from a static accessor rather than being created here, so
		/// edits made by Apply reach whatever else reads that instance.
		/// </summary>
		private          WorkRest     workRest  = WorkRest.GetCWorkRestInstance();
		private IPCClient             ipcCryptClient = new IPCClient();
		private CheckBox             checkBoxDBG2File;
		private CheckBox             checkBoxBootRst;
		private Label                label1;

		/// <summary>
		/// IsAdmin is set after InitializeComponent but before the form is shown, so
		/// FormSettingsLoad sees the final value when it decides whether the boot checkbox is
		/// usable.
		/// </summary>
		public FormSettings(bool _IsAdmin) {
			InitializeComponent();
			IsAdmin = _IsAdmin;
		}

		/// <summary>
		///     Load Form CallBack
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormSettingsLoad(object sender, EventArgs e) {
			// A TrackBar throws ArgumentOutOfRangeException for values outside Minimum..Maximum,
			// so stored rest times must lie in 1–30 and work times in 1–60, as set in
			// InitializeComponent.
			trackBarRestTime.Value       = workRest.RestTime;
			trackBarWorkTime.Value       = workRest.WorkTime;
			textBoxRest.Text             = trackBarRestTime.Value + "";
			textBoxWork.Text             = trackBarWorkTime.Value + "";
			checkBoxEnableRest.Checked   = workRest.IsEnable;
			checkBoxScreenLock.Checked   = workRest.IsLockScreen;
			checkBoxDBG2File.Checked     = workRest.IsDebug2File;
		
			// The server connection is made before GetUserKey and GetUserId, which both go through
			// this client.
			ipcCryptClient.ConnectServer();
			
			Trace.WriteLine("IsIPCSrvMode:" + ipcCryptClient.IsIPCSrvMode());
			var user_key = ipcCryptClient.GetUserKey();
			var user_id  = ipcCryptClient.GetUserId();

			var jwdata = new JsonData();
			jwdata["user_id"]  = user_id;
			jwdata["user_key"] = user_key;
			var strJson = jwdata.ToJson();
			// jdata is parsed back from the same JSON text and is read only by the trace line
			// below.
			var jdata  = JsonMapper.ToObject(strJson);
			
			Trace.WriteLine("user_id:" + jdata["user_id"]);
			Trace.Flush();
			
			// The QR payload is the JSON object with user_id and user_key, for example
			// {"user_id":"…","user_key":"…"}.
			GenerateQrCode(strJson);
			labelUserIdValue.Text = user_id;
			// Only administrators may change the boot option; for others the checkbox is disabled
			// and Apply never reads it.
			if (IsAdmin) {
				checkBoxBootRst.Enabled = true;
				checkBoxBootRst.Checked = ServiceHelper.CheckServiceInstall(AutoPasswdServiceName);
			} else {
				checkBoxBootRst.Enabled = false;
			}
		}

		private void GenerateQrCode(string text) {
			var barcodeWriter = new BarcodeWriter();
			barcodeWriter.Format                         = BarcodeFormat.QR_CODE;
			var qrCodeEncodingOptions = new QrCodeEncodingOptions();
			qrCodeEncodingOptions.DisableECI      = true;
			qrCodeEncodingOptions.CharacterSet    = "UTF-8";
			// The 200×200 bitmap sits in a 339×339 picture box with CenterImage, so it is centred
			// at its own size rather than scaled.
			qrCodeEncodingOptions.Width           = 200;
			qrCodeEncodingOptions.Height          = 200;
			// Margin is the quiet-zone width around the code, here kept to one unit.
			qrCodeEncodingOptions.Margin          = 1;
			barcodeWriter.Options            = qrCodeEncodingOptions;
			var bmp = barcodeWriter.Write(text);
			pictureBoxQrCode.Image = bmp;
		}

		// 工作时间
		private void TrackBarWorkTimeScroll(object sender, EventArgs e) {
			// The read-only text box mirrors the slider, so this handler is the only thing that
			// updates it after load.
			textBoxWork.Text = trackBarWorkTime.Value + "";
		}

		private void TrackBarRestTimeScroll(object sender, EventArgs e) {
			textBoxRest.Text = trackBarRestTime.Value + "";
		}

		// 设置按钮--配置库提交
		private void ButtonApplyClick(object sender, EventArgs e) {
			// The settings are stored before the service step, so a failure in installing or
			// removing the service does not lose them.
			workRest.RestTime     = trackBarRestTime.Value;
			workRest.WorkTime     = trackBarWorkTime.Value;
			workRest.IsEnable     = checkBoxEnableRest.Checked;
			workRest.IsLockScreen = checkBoxScreenLock.Checked;
			workRest.IsDebug2File = checkBoxDBG2File.Checked;
			// Service errors are only traced; the form still resets the rest cycle and closes.
			try {
				if (IsAdmin) {
					if (checkBoxBootRst.Checked) {
						InstallAutoPasswdService(AutoPasswdServiceName);
					} else {
						UnInstallAutoPasswdService(AutoPasswdServiceName);
					}
				}
			} catch (Exception ex) {
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
				Trace.Flush();
			}

			workRest.ResetRest();
			Close();
		}

		private void CheckBoxBootRstCheckedChanged(object sender, EventArgs e) {
		}

		private bool InstallAutoPasswdService(string serviceName) {
			// The service executable must sit beside this application's executable and is started
			// with /s; its path is quoted, as the folder may hold spaces.
			var binPath = "\"" + Application.StartupPath + "\\" + AutoPasswdServiceName + ".exe\" /s";
			// Any existing registration is uninstalled first, then the service is installed to
			// start automatically under the LocalSystem account.
			ServiceHelper.Uninstall(serviceName);
			ServiceHelper.Install(serviceName,
				serviceName, binPath, "Auto Passwd Service; DallaLor;", ServiceStartType.Auto,
				ServiceAccount.LocalSystem, null);
			// Returns true whenever no exception is thrown; ButtonApplyClick ignores the result.
			return true;
		}

		private bool UnInstallAutoPasswdService(string serviceName) {
			ServiceHelper.Uninstall(serviceName);
			return true;
		}

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
			this.pictureBoxQrCode = new System.Windows.Forms.PictureBox();
			this.labelUserIdName = new System.Windows.Forms.Label();
			this.labelUserIdValue = new System.Windows.Forms.Label();
			this.groupBoxWorkRest = new System.Windows.Forms.GroupBox();
			this.checkBoxEnableRest = new System.Windows.Forms.CheckBox();
			this.textBoxRest = new System.Windows.Forms.TextBox();
			this.textBoxWork = new System.Windows.Forms.TextBox();
			this.trackBarRestTime = new System.Windows.Forms.TrackBar();
			this.buttonApply = new System.Windows.Forms.Button();
			this.checkBoxScreenLock = new System.Windows.Forms.CheckBox();
			this.labelRest = new System.Windows.Forms.Label();
			this.labelWork = new System.Windows.Forms.Label();
			this.trackBarWorkTime = new System.Windows.Forms.TrackBar();
			this.checkBoxDBG2File = new System.Windows.Forms.CheckBox();
			this.checkBoxBootRst = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxQrCode)).BeginInit();
			this.groupBoxWorkRest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarRestTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarWorkTime)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxQrCode
			// 
			this.pictureBoxQrCode.Location = new System.Drawing.Point(18, 87);
			this.pictureBoxQrCode.Name = "pictureBoxQrCode";
			this.pictureBoxQrCode.Size = new System.Drawing.Size(339, 339);
			this.pictureBoxQrCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxQrCode.TabIndex = 0;
			this.pictureBoxQrCode.TabStop = false;
			// 
			// labelUserIdName
			// 
			this.labelUserIdName.Location = new System.Drawing.Point(12, 9);
			this.labelUserIdName.Name = "labelUserIdName";
			this.labelUserIdName.Size = new System.Drawing.Size(100, 22);
			this.labelUserIdName.TabIndex = 1;
			this.labelUserIdName.Text = "User Id:";
			// 
			// labelUserIdValue
			// 
			this.labelUserIdValue.Font = new System.Drawing.Font("宋体", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.labelUserIdValue.Location = new System.Drawing.Point(12, 32);
			this.labelUserIdValue.Name = "labelUserIdValue";
			this.labelUserIdValue.Size = new System.Drawing.Size(260, 52);
			this.labelUserIdValue.TabIndex = 2;
			this.labelUserIdValue.Text = "xxx-xxx-xxx";
			this.labelUserIdValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBoxWorkRest
			// 
			this.groupBoxWorkRest.Controls.Add(this.checkBoxEnableRest);
			this.groupBoxWorkRest.Controls.Add(this.textBoxRest);
			this.groupBoxWorkRest.Controls.Add(this.textBoxWork);
			this.groupBoxWorkRest.Controls.Add(this.trackBarRestTime);
			this.groupBoxWorkRest.Controls.Add(this.buttonApply);
			this.groupBoxWorkRest.Controls.Add(this.checkBoxScreenLock);
			this.groupBoxWorkRest.Controls.Add(this.labelRest);
			this.groupBoxWorkRest.Controls.Add(this.labelWork);
			this.groupBoxWorkRest.Controls.Add(this.trackBarWorkTime);
			this.groupBoxWorkRest.Location = new System.Drawing.Point(18, 434);
			this.groupBoxWorkRest.Margin = new System.Windows.Forms.Padding(4);
			this.groupBoxWorkRest.Name = "groupBoxWorkRest";
			this.groupBoxWorkRest.Padding = new System.Windows.Forms.Padding(4);
			this.groupBoxWorkRest.Size = new System.Drawing.Size(339, 327);
			this.groupBoxWorkRest.TabIndex = 4;
			this.groupBoxWorkRest.TabStop = false;
			this.groupBoxWorkRest.Text = "Work/Rest";
			// 
			// checkBoxEnableRest
			// 
			this.checkBoxEnableRest.Location = new System.Drawing.Point(173, 238);
			this.checkBoxEnableRest.Margin = new System.Windows.Forms.Padding(4);
			this.checkBoxEnableRest.Name = "checkBoxEnableRest";
			this.checkBoxEnableRest.Size = new System.Drawing.Size(156, 36);
			this.checkBoxEnableRest.TabIndex = 12;
			this.checkBoxEnableRest.Text = "Enable Rest";
			this.checkBoxEnableRest.UseVisualStyleBackColor = true;
			// 
			// textBoxRest
			// 
			this.textBoxRest.Location = new System.Drawing.Point(174, 135);
			this.textBoxRest.Margin = new System.Windows.Forms.Padding(4);
			this.textBoxRest.Name = "textBoxRest";
			this.textBoxRest.ReadOnly = true;
			this.textBoxRest.Size = new System.Drawing.Size(78, 28);
			this.textBoxRest.TabIndex = 11;
			// 
			// textBoxWork
			// 
			this.textBoxWork.Location = new System.Drawing.Point(174, 38);
			this.textBoxWork.Margin = new System.Windows.Forms.Padding(4);
			this.textBoxWork.Name = "textBoxWork";
			this.textBoxWork.ReadOnly = true;
			this.textBoxWork.Size = new System.Drawing.Size(78, 28);
			this.textBoxWork.TabIndex = 10;
			// 
			// trackBarRestTime
			// 
			this.trackBarRestTime.AutoSize = false;
			this.trackBarRestTime.Location = new System.Drawing.Point(9, 178);
			this.trackBarRestTime.Margin = new System.Windows.Forms.Padding(4);
			this.trackBarRestTime.Maximum = 30;
			this.trackBarRestTime.Minimum = 1;
			this.trackBarRestTime.Name = "trackBarRestTime";
			this.trackBarRestTime.Size = new System.Drawing.Size(321, 40);
			this.trackBarRestTime.TabIndex = 9;
			this.trackBarRestTime.Value = 5;
			this.trackBarRestTime.Scroll += new System.EventHandler(this.TrackBarRestTimeScroll);
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(9, 284);
			this.buttonApply.Margin = new System.Windows.Forms.Padding(4);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(112, 34);
			this.buttonApply.TabIndex = 8;
			this.buttonApply.Text = "Apply";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new System.EventHandler(this.ButtonApplyClick);
			// 
			// checkBoxScreenLock
			// 
			this.checkBoxScreenLock.Location = new System.Drawing.Point(9, 238);
			this.checkBoxScreenLock.Margin = new System.Windows.Forms.Padding(4);
			this.checkBoxScreenLock.Name = "checkBoxScreenLock";
			this.checkBoxScreenLock.Size = new System.Drawing.Size(156, 36);
			this.checkBoxScreenLock.TabIndex = 7;
			this.checkBoxScreenLock.Text = "Screen Lock";
			this.checkBoxScreenLock.UseVisualStyleBackColor = true;
			// 
			// labelRest
			// 
			this.labelRest.Location = new System.Drawing.Point(9, 140);
			this.labelRest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelRest.Name = "labelRest";
			this.labelRest.Size = new System.Drawing.Size(156, 34);
			this.labelRest.TabIndex = 6;
			this.labelRest.Text = "Rest Time(S):";
			// 
			// labelWork
			// 
			this.labelWork.Location = new System.Drawing.Point(9, 42);
			this.labelWork.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelWork.Name = "labelWork";
			this.labelWork.Size = new System.Drawing.Size(156, 34);
			this.labelWork.TabIndex = 5;
			this.labelWork.Text = "Work Time(S):";
			// 
			// trackBarWorkTime
			// 
			this.trackBarWorkTime.AutoSize = false;
			this.trackBarWorkTime.Location = new System.Drawing.Point(9, 81);
			this.trackBarWorkTime.Margin = new System.Windows.Forms.Padding(4);
			this.trackBarWorkTime.Maximum = 60;
			this.trackBarWorkTime.Minimum = 1;
			this.trackBarWorkTime.Name = "trackBarWorkTime";
			this.trackBarWorkTime.Size = new System.Drawing.Size(321, 40);
			this.trackBarWorkTime.TabIndex = 4;
			this.trackBarWorkTime.Value = 10;
			this.trackBarWorkTime.Scroll += new System.EventHandler(this.TrackBarWorkTimeScroll);
			// 
			// checkBoxDBG2File
			// 
			this.checkBoxDBG2File.Location = new System.Drawing.Point(18, 769);
			this.checkBoxDBG2File.Margin = new System.Windows.Forms.Padding(4);
			this.checkBoxDBG2File.Name = "checkBoxDBG2File";
			this.checkBoxDBG2File.Size = new System.Drawing.Size(156, 36);
			this.checkBoxDBG2File.TabIndex = 13;
			this.checkBoxDBG2File.Text = "Debug To File";
			this.checkBoxDBG2File.UseVisualStyleBackColor = true;
			// 
			// checkBoxBootRst
			// 
			this.checkBoxBootRst.Location = new System.Drawing.Point(18, 803);
			this.checkBoxBootRst.Margin = new System.Windows.Forms.Padding(4);
			this.checkBoxBootRst.Name = "checkBoxBootRst";
			this.checkBoxBootRst.Size = new System.Drawing.Size(287, 36);
			this.checkBoxBootRst.TabIndex = 14;
			this.checkBoxBootRst.Text = "Auto run on system start";
			this.checkBoxBootRst.UseVisualStyleBackColor = true;
			this.checkBoxBootRst.CheckedChanged += new System.EventHandler(this.CheckBoxBootRstCheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(257, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 15;
			this.label1.Text = "0.1.9";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// FormSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(375, 844);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxBootRst);
			this.Controls.Add(this.checkBoxDBG2File);
			this.Controls.Add(this.groupBoxWorkRest);
			this.Controls.Add(this.labelUserIdValue);
			this.Controls.Add(this.labelUserIdName);
			this.Controls.Add(this.pictureBoxQrCode);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Auto Passwd Settings";
			this.Load += new System.EventHandler(this.FormSettingsLoad);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxQrCode)).EndInit();
			this.groupBoxWorkRest.ResumeLayout(false);
			this.groupBoxWorkRest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarRestTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarWorkTime)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
