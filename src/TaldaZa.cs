/*
 * Declares the contract for an e-mail sending component. It sends a SendEMailOptions and reports
 * an RENVOBEXMailError, exposes Windows Forms controls for its settings screens, holds the default
 * EMailOptions and the current SendEMailOptions, and is disposable.
 */
using System;
using System.Linq;
using Microsoft.Win32;

using System.Net.Mail;

using System.Windows.Forms;

namespace TaldaZa
{
    public interface TaldaZa : IDisposable
    {
        /// <summary>
        /// Returns one of the RENVOBEXMailError codes; how useOLMapi is handled is left to each
        /// implementation.
        /// </summary>
        RENVOBEXMailError SendEMail(SendEMailOptions sendEMailOptions, bool useOLMapi);

        string DefaultEMailEngineName
        {
            get;
        }


        /// <summary>
        /// Returned as a Control, so a host can place it in its own form.
        /// </summary>
        Control EMailSettings
        {
            get;
        }


        Control SendEMailSettings
        {
            get;
        }


        /// <summary>
        /// Log Info - for reporting errors this may not be used as described into document.
        /// </summary>
        LOGInfo LogInfo
        {
            get;
        }


        /// <summary>
        /// Options for send email - default setting as loaded from settings.es.config
        /// </summary>
        EMailOptions Options
        {
            get;
            set;
        }


        /// <summary>
        /// Sen Options - for email to be sent.
        /// </summary>
        SendEMailOptions SendOptions
        {
            get;
            set;
        }


        /// <summary>
        /// Unlock product with key and sets the html editor for outlook- no html editor - 0, aspose - 1 - Word - 2
        /// </summary>
        /// <param name="key">license key</param>
        /// <param name="htmlEditor">html editor</param>
        void Unlock(string key, string htmlEditor);
   

        /// <summary>
        /// Get/Set the user control shwon into Options and about
        /// </summary>
        UserControl About
        {
            // Write-only: the component accepts a user control to show but exposes no getter for
            // it.
            set;
        }


        /// <summary>
        /// determines if email setting can be modified
        /// </summary>
        bool AllDisabled
        {
            // Write-only flag; it cannot be read back through this interface.
            set;
        }

        
    
    }

}
