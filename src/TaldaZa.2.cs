using System;
using Microsoft.Win32;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace TaldaZa
{
    /// <summary>
    /// Contains all values of e-mail engines.
    /// </summary>
    public enum EMailEngine{ol, smtp, mapi, lotus}
    /// <summary>
    /// Gets or set the body format type (Text or Html)
    /// </summary>
    public enum BodyFormat {text, html}
    /// <summary>
    /// Contains all error values returned when sending an e-mail.
    /// </summary>
    public enum RENVOBEXMailError
    {
        /// <summary>
        /// No error found.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Missing licence.
        /// </summary>
        MISSING_LICENCE,
        /// <summary>
        /// Missing address in To.
        /// </summary>
        MISSING_TO,
        /// <summary>
        /// Missing subject.
        /// </summary>
        MISSING_SUBJECT,
        /// <summary>
        /// Missing email body.
        /// </summary>
        MISSING_BODY_TEXT,
        /// <summary>
        /// Error in email address in TO.
        /// </summary>
        INVALID_ADDRESS_TO,
        /// <summary>
        /// Error in email address in CC.
        /// </summary>
        INVALID_ADDRESS_CC,
        /// <summary>
        /// Error in email address in BCC.
        /// </summary>
        INVALID_ADDRESS_BCC,
        /// <summary>
        /// SMTP engine: unknown server name.
        /// </summary>
        SMTP_INVALID_SERVER,
        /// <summary>
        /// SMTP engine: unknown server address.
        /// </summary>
        SMTP_INVALID_ADDRESS,
        /// <summary>
        /// SMTP engine: invalid server port.
        /// </summary>
        SMTP_INVALID_PORT,
        /// <summary>
        /// Lotus Notes: Invalid server domain.
        /// </summary>
        LOTUS_INVALID_SERVER_DOMAIN,
        /// <summary>
        /// Lotus Notes: Invalid database address.
        /// </summary>
        LOTUS_INVALID_DATABASE,
        /// <summary>
        /// Lotus Notes: Invalid password.
        /// </summary>
        LOTUS_INVALID_PASSWORD,
        /// <summary>
        /// Failed
        /// </summary>
        FAILED
    };
    /// <summary>
    /// Search where to search for email addresses.
    /// </summary>
    public enum SearchEMailUseAddresses{ useFirst, useAllTo, useAllToCc}
    /// <summary>
    /// Define what to do when an SMTP error was found.
    /// </summary>
    public enum SmtpErrorTreat { display, useTestAddress, useAddress}



    /// <summary>
    /// Represents an instance of RENVOBEX Mail.
    /// </summary>
    public interface TaldaZa : IDisposable
    {
        /// <summary>
        /// Send an e-mail resqueted with special options.
        /// </summary>
        /// <param name="sendEMailOptions">All needed informations to send an e-mail.</param>
        /// <param name="useOLMapi">Not used when sending email with OL.</param>
        /// <returns>Return value of type RENVOBEXMailError.</returns>
        RENVOBEXMailError SendEMail(SendEMailOptions sendEMailOptions, bool useOLMapi);

        /// <summary>
        /// Gets the name of the default EMail engine name to display on dialogs and messages in GUI.
        /// </summary>
        string DefaultEMailEngineName { get;}
        /// <summary>
        /// Gets the email options GUI.
        /// </summary>
        Control EMailSettings { get;}
        /// <summary>
        /// Gets the email sending GUI.
        /// </summary>
        Control SendEMailSettings { get; }
        /// <summary>
        /// Gets the log information.
        /// </summary>
        LOGInfo LogInfo { get;}
        /// <summary>
        /// Gets or sets the Email Options.
        /// </summary>
        EMailOptions Options { get; set; }
        /// <summary>
        /// Gets or sets the Send Email Options.
        /// </summary>
        SendEMailOptions SendOptions { get; set; }
        /// <summary>
        /// Unlocks the product with the key and sets the HTML editor.
        /// </summary>
        void Unlock(string key, string htmlEditor);
        UserControl About { set; }
        /// <summary>
        /// Set-only. Implementations decide what being disabled means.
        /// </summary>
        bool AllDisabled { set; }
        
    }

   
}
