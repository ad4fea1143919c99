using System;
using System.Windows.Forms;
using MessageLock.Classes.Utility;
using System.Diagnostics;
using QLM;

namespace MessageLock.Forms.PreferencesTabs
{
    public class tabRegistration : System.Windows.Forms.UserControl
    {
        private QlmControls.QlmWebBasicActivationControl qlmWebBasicActivationControl1;
        private System.Windows.Forms.Button buttonReleaseLicense;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public tabRegistration()
        {
            InitializeComponent();
        }

        #region EVENTS

        /// <summary>
        /// OnLOAD function for this UI Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabRegistration_Load(object sender, EventArgs e)
        {
            try
            {
                UpdateUI();
            }
            catch (Exception Ex)
            {
                // show it
                Helpers.ShowException(Ex, true);
            }
        }

        private void UpdateUI()
        {
            this.qlmWebBasicActivationControl1.Refresh();
        }

        #endregion EVENTS

        private static void ToIEPage(string page)
        {
            try
            {
                Process.Start(page);
            }
            catch (Exception e)
            {
                Helpers.ShowException( e, false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }        

        //license registration control
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(tabRegistration));
            this.qlmWebBasicActivationControl1 = new QlmControls.QlmWebBasicActivationControl();
            this.buttonReleaseLicense = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // qlmWebBasicActivationControl1
            // 
            this.qlmWebBasicActivationControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(228)))), ((int)(((byte)(255)))));
            this.qlmWebBasicActivationControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.qlmWebBasicActivationControl1.Location = new System.Drawing.Point(0, 0);
            this.qlmWebBasicActivationControl1.Name = "qlmWebBasicActivationControl1";
            this.qlmWebBasicActivationControl1.QlmActivationKey = "";
            this.qlmWebBasicActivationControl1.QlmCloseButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmComputerID = "";
            this.qlmWebBasicActivationControl1.QlmComputerKey = "";
            this.qlmWebBasicActivationControl1.QlmEncryptionKey = "YOUR_QLM_ENCRYPTION_KEY";
            this.qlmWebBasicActivationControl1.QlmEvaluationHaveKeyRadioButtonText = "I have a license key";
            this.qlmWebBasicActivationControl1.QlmEvaluationLicenseKey = "YOUR_EVALUATION_LICENSE_KEY";
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialChecked = false;
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialHelpText = "";
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialRadioButtonText = "I want to evaluate the software";
            this.qlmWebBasicActivationControl1.QlmEvaluationVisible = true;
            this.qlmWebBasicActivationControl1.QlmFormatLicenseKey = true;
            this.qlmWebBasicActivationControl1.QlmFormatLicenseKeyGroupSize = 5;
            this.qlmWebBasicActivationControl1.QlmFormBackColor = System.Drawing.Color.LightGray;
            this.qlmWebBasicActivationControl1.QlmFormBackColor2 = System.Drawing.Color.WhiteSmoke;
            this.qlmWebBasicActivationControl1.QlmGUID = "YOUR_QLM_GUID";
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor = System.Drawing.Color.Silver;
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor2 = System.Drawing.Color.White;
            this.qlmWebBasicActivationControl1.QlmLicenseType = QlmControls.QlmBaseControl.LicenseType.Normal;
            this.qlmWebBasicActivationControl1.QlmLogoFont = new System.Drawing.Font("Calibri", 13F);
            this.qlmWebBasicActivationControl1.QlmLogoImage = ((System.Drawing.Image)(resources.GetObject("qlmWebBasicActivationControl1.QlmLogoImage")));
            this.qlmWebBasicActivationControl1.QlmLogoText = "License Activation Form";
            this.qlmWebBasicActivationControl1.QlmMajorVersion = 2;
            this.qlmWebBasicActivationControl1.QlmMinorVersion = 0;
            this.qlmWebBasicActivationControl1.QlmProductID = 8;
            this.qlmWebBasicActivationControl1.QlmProductName = "Message Lock";
            this.qlmWebBasicActivationControl1.QlmProxyButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmPublicKey = "YOUR_QLM_PUBLIC_KEY";
            this.qlmWebBasicActivationControl1.QlmStoreKeysLocation = QlmLicenseLib.EStoreKeysTo.File;
            this.qlmWebBasicActivationControl1.QlmStoreKeysOptions = QlmLicenseLib.EStoreKeysOptions.KeyStoreAssemblyPath;
            this.qlmWebBasicActivationControl1.QlmValidateCertificate = true;
            this.qlmWebBasicActivationControl1.QlmVersion = "5.0.00";
            this.qlmWebBasicActivationControl1.QlmWebCommunicationEncryptionKey = "YOUR_WEB_COMMUNICATION_ENCRYPTION_KEY";
            this.qlmWebBasicActivationControl1.QlmWebServiceUrl = "http://license.example/qlmwebservice/qlmservice.asmx";
            this.qlmWebBasicActivationControl1.Size = new System.Drawing.Size(501, 467);
            this.qlmWebBasicActivationControl1.TabIndex = 1;
            // 
            // buttonReleaseLicense
            // 
            this.buttonReleaseLicense.Location = new System.Drawing.Point(13, 471);
            this.buttonReleaseLicense.Name = "buttonReleaseLicense";
            this.buttonReleaseLicense.Size = new System.Drawing.Size(113, 23);
            this.buttonReleaseLicense.TabIndex = 2;
            this.buttonReleaseLicense.Text = "Release License";
            this.buttonReleaseLicense.UseVisualStyleBackColor = true;
            this.buttonReleaseLicense.Click += new System.EventHandler(this.buttonReleaseLicense_Click);
            // 
            // tabRegistration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.buttonReleaseLicense);
            this.Controls.Add(this.qlmWebBasicActivationControl1);
            this.Name = "tabRegistration";
            this.Size = new System.Drawing.Size(501, 500);
            this.Load += new System.EventHandler(this.tabRegistration_Load);
            this.ResumeLayout(false);

        }

        private void buttonReleaseLicense_Click(object sender, EventArgs e)
        {
            //licensekey
            QLM.LicenseValidator License = new LicenseValidator();
            string sLicenseKey = null;
            string sComputerID = null;
            bool bResult = License.QlmLicense.ReadKeys(ref sLicenseKey, ref sComputerID);
            if (bResult)
            {
                string sResult = null;
                License.QlmLicense.ReleaseLicense(qlmWebBasicActivationControl1.QlmWebServiceUrl, sLicenseKey, System.Environment.MachineName, out sResult);
                License.DeleteKeys();
                QlmLicenseLib.ILicenseInfo li = new QlmLicenseLib.LicenseInfo();
                string sParsed = String.Empty;
                License.QlmLicense.ParseResults(sResult, ref li, ref sParsed);
                string sMessage = string.IsNullOrEmpty(li.ErrorMessage) ? li.InfoMessage : string.Format("{0}\r\n{1}", li.ErrorMessage, li.InfoMessage);
                MessageBox.Show(ParentForm, sMessage);
            }
        }
    }
}
