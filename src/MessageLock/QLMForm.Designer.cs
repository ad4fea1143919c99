using System.Windows.Forms;
using QlmLicenseLib; 
using QlmControls;

namespace MessageLock
{
    public class QLMForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private QlmWebBasicActivationControl qlmWebBasicActivationControl1;
        private QlmLicenseLib.ELicenseStatus _status; 
        public string TrialKey
        {
            get
            {
                return qlmWebBasicActivationControl1.QlmEvaluationLicenseKey;
            }
        }
        public ELicenseStatus Status
        {
            get
            {
                return this._status;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QLMForm));
            this.qlmWebBasicActivationControl1 = new QlmControls.QlmWebBasicActivationControl();
            this.SuspendLayout();
            // 
            // qlmWebBasicActivationControl1
            // 
            this.qlmWebBasicActivationControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(228)))), ((int)(((byte)(255)))));
            this.qlmWebBasicActivationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qlmWebBasicActivationControl1.Location = new System.Drawing.Point(0, 0);
            this.qlmWebBasicActivationControl1.Name = "qlmWebBasicActivationControl1";
            this.qlmWebBasicActivationControl1.QlmActivationKey = "";
            this.qlmWebBasicActivationControl1.QlmCloseButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmComputerID = "";
            this.qlmWebBasicActivationControl1.QlmComputerKey = "";
            this.qlmWebBasicActivationControl1.QlmEncryptionKey = "YOUR_ENCRYPTION_KEY";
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
            this.qlmWebBasicActivationControl1.QlmGUID = "YOUR_PRODUCT_GUID";
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor = System.Drawing.Color.Silver;
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor2 = System.Drawing.Color.White;
            this.qlmWebBasicActivationControl1.QlmLicenseType = default(QlmControls.QlmBaseControl.LicenseType);
            this.qlmWebBasicActivationControl1.QlmLogoFont = new System.Drawing.Font("Calibri", 13F);
            this.qlmWebBasicActivationControl1.QlmLogoImage = ((System.Drawing.Image)(resources.GetObject("qlmWebBasicActivationControl1.QlmLogoImage")));
            this.qlmWebBasicActivationControl1.QlmLogoText = "License Activation Form";
            this.qlmWebBasicActivationControl1.QlmMajorVersion = 2;
            this.qlmWebBasicActivationControl1.QlmMinorVersion = 0;
            this.qlmWebBasicActivationControl1.QlmProductID = 8;
            this.qlmWebBasicActivationControl1.QlmProductName = "Message Lock";
            this.qlmWebBasicActivationControl1.QlmProxyButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmPublicKey = "YOUR_PUBLIC_KEY";
            this.qlmWebBasicActivationControl1.QlmStoreKeysLocation = default(QlmLicenseLib.EStoreKeysTo);
            this.qlmWebBasicActivationControl1.QlmStoreKeysOptions = (QlmLicenseLib.EStoreKeysOptions)3;
            this.qlmWebBasicActivationControl1.QlmValidateCertificate = true;
            this.qlmWebBasicActivationControl1.QlmVersion = "5.0.00";
            this.qlmWebBasicActivationControl1.QlmWebCommunicationEncryptionKey = "YOUR_WEB_COMMUNICATION_KEY";
            this.qlmWebBasicActivationControl1.QlmWebServiceUrl = "http://license2.zaltenor.info/qlmwebservice/qlmservice.asmx";
            this.qlmWebBasicActivationControl1.Size = new System.Drawing.Size(483, 467);
            this.qlmWebBasicActivationControl1.TabIndex = 0;
            this.qlmWebBasicActivationControl1.QlmActivate += new QlmControls.QlmWebBasicActivationControl.QlmActivateHandler(this.qlmWebBasicActivationControl1_QlmActivate);
            this.qlmWebBasicActivationControl1.QlmClose += new QlmControls.QlmWebBasicActivationControl.QlmCloseHandler(this.qlmWebBasicActivationControl1_QlmClose);
            // 
            // QLMForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 467);
            this.ControlBox = false;
            this.Controls.Add(this.qlmWebBasicActivationControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QLMForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Activation";
            this.ResumeLayout(false);

        }

        #endregion

        
        public QLMForm()
        {
            InitializeComponent();
        }



        private void qlmWebBasicActivationControl1_QlmClose()
        {  
            Close();
        }

        private void qlmWebBasicActivationControl1_QlmActivate(QlmLicenseLib.ELicenseStatus status, string message)
        {
            _status = status;
            // Call Validator function to do validation job
            QLM.LicenseValidator clsValidator = new QLM.LicenseValidator();
            bool ret = false;
            string ret2 = string.Empty;
            clsValidator.ValidateLicense(qlmWebBasicActivationControl1.QlmActivationKey,
                                        null,
                                        qlmWebBasicActivationControl1.QlmComputerID,
                                        ref ret,
                                        ref ret2);
        }

    }
}
