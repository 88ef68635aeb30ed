/*
 * Defines the placeholder entries used when templates are expanded. Variables builds a list of
 * built-in placeholders followed by the entries of a caller-supplied dictionary. Variable holds
 * one token in %NAME% form, with flags for where it applies and its replacement value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Redemption;
using Microsoft.Win32;
using System.Drawing.Imaging;

using System.Net.Mail;
using System.IO.Compression;

using Microsoft.Office.Interop.Outlook;


namespace TaldaZa
{
    public class Variables
    {   
        public List<Variable> AdditionalVariables = new List<Variable>();

        public Variables(Dictionary<string, string> additionalVariables)
        {
            // Built-ins are marked additional false, and ReplaceTemplates replaces only additional
            // entries in its loop. %SUBJECT% is the only built-in flagged as not applying to the
            // subject.
            AdditionalVariables.Add(new Variable("%DATE%",true, true, true, false));
            AdditionalVariables.Add(new Variable("%TIME%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%WSNAME%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%USERNAME%", true, true, true, false));
            // The Variable constructor normalizes the token, so %ATTNAME becomes %ATTNAME%.
            AdditionalVariables.Add(new Variable("%ATTNAME", true, true, true, false));
            AdditionalVariables.Add(new Variable("%ATTNAME_NOEXT%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%ATTCOUNT%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%SUBJECT%", true, true, false, false));            


            // Each dictionary key becomes an additional token carrying its dictionary value; the
            // dictionary must not be null.
            foreach (string item in additionalVariables.Keys)
            {                
                Variable v = new Variable(item, true, true, true, true);
                v.value = additionalVariables[item];
                AdditionalVariables.Add(v);
            }
            
        }
    }


    public class Variable
    {
        public string text = "";
        public bool bodyHtml = true;
        public bool bodyTxt = true;
        public bool subject = true;
        public bool additional = false;
        public string value = "";

        public Variable(string text, bool bodyHtml, bool bodyTxt, bool subject, bool additional)
        {
            // Strips all leading and trailing percent signs, then adds exactly one on each side,
            // so %%X%% and X both give %X%.
            text = text.TrimStart('%');
            text = text.TrimEnd('%');

            this.text = "%" + text + "%";
            this.bodyHtml = bodyHtml;
            this.bodyTxt = bodyTxt;
            this.subject = subject;
            this.additional = additional;
        }
    }


}
