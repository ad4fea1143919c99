/*
 * Stands in for QlmControls, QLM's WinForms activation control: a logo strip, the choice between
 * evaluating and entering a key, the key box, Activate and Close. Activate asks the QlmLicenseLib
 * stand-in, which refuses every key, shows its answer and reports it through QlmActivate; Close
 * raises QlmClose. The product, server and key settings are kept as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QlmLicenseLib;

namespace QlmControls
{
    /// <summary>
    /// Builds a fixed-layout panel in which QlmBaseControl only supplies the licence-type enum and
    /// the two handler delegates. Activate validates the evaluation key when the trial radio is
    /// checked, and the key box text otherwise; the key radio starts checked. Each click validates
    /// against QlmComputerID with a new QlmLicense, puts the returned message in the status label,
    /// and only then raises QlmActivate. Setting QlmEvaluationTrialChecked also sets the key radio
    /// to the opposite value.
    /// </summary>
    public class QlmBaseControl : UserControl
    {
        public enum LicenseType { Normal, Evaluation }

        public delegate void QlmActivateHandler(ELicenseStatus status, string message);
        public delegate void QlmCloseHandler();
    }

    public class QlmWebBasicActivationControl : QlmBaseControl
    {
        private readonly Label logo = new Label();
        private readonly RadioButton trialRadio = new RadioButton();
        private readonly RadioButton keyRadio = new RadioButton();
        private readonly TextBox keyBox = new TextBox();
        private readonly Button activateButton = new Button();
        private readonly Button closeButton = new Button();
        private readonly Label statusLabel = new Label();

        public event QlmActivateHandler QlmActivate;
        public event QlmCloseHandler QlmClose;

        public QlmWebBasicActivationControl()
        {
            logo.Height = 60;
            logo.Dock = DockStyle.Top;
            logo.ImageAlign = ContentAlignment.MiddleLeft;
            logo.TextAlign = ContentAlignment.MiddleCenter;
            trialRadio.SetBounds(20, 80, 400, 20);
            keyRadio.SetBounds(20, 105, 400, 20);
            keyRadio.Checked = true;
            keyBox.SetBounds(20, 135, 300, 20);
            keyBox.Name = "keyBox";
            activateButton.SetBounds(330, 133, 80, 23);
            activateButton.Name = "activateButton";
            activateButton.Text = "Activate";
            activateButton.Click += new EventHandler(activateButton_Click);
            statusLabel.SetBounds(20, 170, 440, 80);
            statusLabel.Name = "statusLabel";
            closeButton.SetBounds(330, 260, 80, 23);
            closeButton.Name = "closeButton";
            closeButton.Text = "Close";
            closeButton.Click += delegate { if (QlmClose != null) QlmClose(); };
            Controls.AddRange(new Control[] { logo, trialRadio, keyRadio, keyBox, activateButton, statusLabel, closeButton });
        }

        private void activateButton_Click(object sender, EventArgs e)
        {
            string message;
            string key = trialRadio.Checked ? QlmEvaluationLicenseKey : keyBox.Text;
            ELicenseStatus status = new QlmLicense().ValidateLicense(key, QlmComputerID, out message);
            statusLabel.Text = message;
            if (QlmActivate != null)
                QlmActivate(status, message);
        }

        public string QlmActivationKey { get { return keyBox.Text; } set { keyBox.Text = value; } }
        public bool QlmCloseButtonVisible { get { return closeButton.Visible; } set { closeButton.Visible = value; } }
        public string QlmEvaluationHaveKeyRadioButtonText { get { return keyRadio.Text; } set { keyRadio.Text = value; } }
        public string QlmEvaluationTrialRadioButtonText { get { return trialRadio.Text; } set { trialRadio.Text = value; } }
        public bool QlmEvaluationTrialChecked { get { return trialRadio.Checked; } set { trialRadio.Checked = value; keyRadio.Checked = !value; } }
        public bool QlmEvaluationVisible { get { return trialRadio.Visible; } set { trialRadio.Visible = keyRadio.Visible = value; } }
        public Color QlmHeaderBackColor { get { return logo.BackColor; } set { logo.BackColor = value; } }
        public Font QlmLogoFont { get { return logo.Font; } set { logo.Font = value; } }
        public Image QlmLogoImage { get { return logo.Image; } set { logo.Image = value; } }
        public string QlmLogoText { get { return logo.Text; } set { logo.Text = value; } }
        public string QlmComputerID { get; set; }
        public string QlmComputerKey { get; set; }
        public string QlmEncryptionKey { get; set; }
        public string QlmEvaluationLicenseKey { get; set; }
        public string QlmEvaluationTrialHelpText { get; set; }
        public bool QlmFormatLicenseKey { get; set; }
        public int QlmFormatLicenseKeyGroupSize { get; set; }
        public Color QlmFormBackColor { get; set; }
        public Color QlmFormBackColor2 { get; set; }
        public string QlmGUID { get; set; }
        public Color QlmHeaderBackColor2 { get; set; }
        public LicenseType QlmLicenseType { get; set; }
        public int QlmMajorVersion { get; set; }
        public int QlmMinorVersion { get; set; }
        public int QlmProductID { get; set; }
        public string QlmProductName { get; set; }
        public bool QlmProxyButtonVisible { get; set; }
        public string QlmPublicKey { get; set; }
        public EStoreKeysTo QlmStoreKeysLocation { get; set; }
        public EStoreKeysOptions QlmStoreKeysOptions { get; set; }
        public bool QlmValidateCertificate { get; set; }
        public string QlmVersion { get; set; }
        public string QlmWebCommunicationEncryptionKey { get; set; }
        public string QlmWebServiceUrl { get; set; }
    }
}
