/*
 * Defines the shared codes: the body format (text 0, html 1), the e-mail engines, the error codes
 * a send reports, how SMTP server errors are handled, and how searched addresses are assigned to
 * recipients.
 */
namespace TaldaZa
{
    /// <summary>
    /// The body format
    /// </summary>
    public enum BodyFormat
    {
        text = 0,
        html = 1
    }


    /// <summary>
    /// Email engines
    /// </summary>
    public enum EMailEngine
    {        
        /// <summary>
        /// Members take implicit values 0 to 3 in declaration order, so reordering them changes
        /// their numeric values.
        /// </summary>
        ol,
        smtp,
        mapi,
        lotus
    }


    /// <summary>
    /// Email sender errors
    /// </summary>
    public enum RENVOBEXMailError
    {
        NONE = 0,
        MISSING_LICENCE = 1,

        MISSING_TO = 2,        
        MISSING_SUBJECT = 3,        
        MISSING_BODY_TEXT = 4,
        INVALID_ADDRESS_TO = 5,
        INVALID_ADDRESS_CC = 6,
        INVALID_ADDRESS_BCC = 7,
        SMTP_INVALID_SERVER = 8,
        SMTP_INVALID_ADDRESS = 9,
        SMTP_INVALID_PORT = 10,
        LOTUS_INVALID_SERVER_DOMAIN = 11,
        LOTUS_INVALID_DATABASE = 12, 
        LOTUS_INVALID_PASSWORD = 13,

        /// <summary>
        /// NONE is 0, so a zero result means no error. FAILED has no explicit value and takes 14,
        /// one past LOTUS_INVALID_PASSWORD.
        /// </summary>
        FAILED


    }


    /// <summary>
    /// SMTP Server error treat
    /// </summary>
    public enum SmtpErrorTreat
    {
        /// <summary>
        /// Display the error
        /// </summary>
        display = 0,
        /// <summary>
        /// Used test address
        /// </summary>
        useTestAddress = 1,
        /// <summary>
        /// Used the address.
        /// </summary>
        useAddress = 2
    }

    /// <summary>
    /// search email and use addresses
    /// </summary>
    public enum SearchEMailUseAddresses
    {
        /// <summary>
        /// Only the first email in searched string
        /// </summary>
        useFirst = 0,
        /// <summary>
        /// All emails as To; Delimited with ; or ,
        /// </summary>
        useAllTo = 1,
        /// <summary>
        /// All address as to in first and the next in cc
        /// </summary>
        useAllToCc = 2
    }
}
