using GM.Sync.Settings;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace GoogleAdapterNS
{
    /// <summary>
    /// Settings for a Google connection.
    /// </summary>
    public class GoogleConnectionSettings
    {
        /// <summary>
        /// All values are held in the wrapped Exchange settings object, so edits made through this
        /// class change that object directly.
        /// </summary>
        ExchangeConnectionSettings ExchangeConnectionSettings { get; set; }

        /// <summary>
        /// Create a Google connection settings object out of the Exchange connection settings
        /// </summary>
        /// <param name="settings">Exchange connection settings to adapt</param>
        public GoogleConnectionSettings(ExchangeConnectionSettings settings)
        {
            // The reference is kept, not copied, so later changes to the Exchange settings show
            // through the properties below.
            this.ExchangeConnectionSettings = settings;
        }

        /// <summary>
        /// The path to the p12 service account authentication file.
        /// </summary>
        [LDisplayName("Account Key")]
        [LDescription("Service account public/private key file in p12 format")]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        [CloudReadOnly]
        public string CertFilePath
        {
            get
            {
                // The certificate path is stored in the Exchange settings' User field.
                return ExchangeConnectionSettings.User;
            }
            set
            {
                ExchangeConnectionSettings.User = value;
            }
        }


        /// <summary>
        /// The google service account email.
        /// </summary>
        [LDisplayName("Service Account")]
        [LDescription("Service account email")]
        public string GoogleServiceAccountEmail
        {
            get
            {
                // The service account email is stored in the Exchange settings' Url field.
                return ExchangeConnectionSettings.Url;
            }
            set
            {
                ExchangeConnectionSettings.Url = value;
            }
        }
    }
}
