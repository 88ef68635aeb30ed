/*
 * Shows how a caller uses the library: it loads a settings file, prepares one message from it with
 * the given attachments and NAME=VALUE variables, and prints the result.
 * Usage: Example.exe settings.xml [attachment ...] [NAME=VALUE ...]
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TaldaZa.Example
{
    class Program
    {
        /// <summary>
        /// Returns 1 when no settings path is given or the settings cannot be loaded; otherwise it
        /// prints the prepared message and returns 0.
        /// </summary>
        static int Main(string[] args)
        {
            EMailOptions options = new EMailOptions();
            // The length check comes first, so args[0] is read only when at least one argument
            // exists.
            if (args.Length == 0 || !options.LoadXml(args[0]))
            {
                Console.WriteLine("The settings could not be read.");
                return 1;
            }

            List<EMailAttachment> files = new List<EMailAttachment>();
            Dictionary<string, string> variables = new Dictionary<string, string>();
            // The loop starts at 1 because args[0] is the settings path. An argument becomes a
            // variable only when '=' follows at least one character and no file of that name
            // exists. So "A=1" sets A to "1", while "=x" or an existing file named "a=b.pdf" is
            // attached under its file name.
            for (int i = 1; i < args.Length; i++)
            {
                int equals = args[i].IndexOf('=');
                if (equals > 0 && !File.Exists(args[i]))
                    variables[args[i].Substring(0, equals)] = args[i].Substring(equals + 1);
                else
                    files.Add(new EMailAttachment(args[i], Path.GetFileName(args[i])));
            }
            // The variables are set on the class, not on options, so they hold for every later
            // PrepareOptions call in the process.
            EMailOptions.Variables = new Variables(variables);

            SendEMailOptions sendOptions = new SendEMailOptions();
            sendOptions.EMailTemplateOptions = options;
            sendOptions.AdditionalAttachments = files.ToArray();
            // Input is asked for only when the template uses %USER_INPUT%. It must be read before
            // PrepareOptions so the placeholder gets the typed value.
            if (sendOptions.UserInputIsUsed)
            {
                Console.Write("User input: ");
                sendOptions.UserInputValue = Console.ReadLine();
            }

            // PrepareOptions runs after the template, attachments and user input are set. The
            // recipients, subject, body and attachments printed below are its results.
            sendOptions.PrepareOptions();

            Console.WriteLine("To: " + string.Join(";", sendOptions.EMailTO));
            Console.WriteLine("Cc: " + string.Join(";", sendOptions.EMailCC));
            Console.WriteLine("Bcc: " + string.Join(";", sendOptions.EMailBCC));
            Console.WriteLine("Subject: " + sendOptions.EMailSubject);
            // Only the body of the chosen format is printed: the HTML body for html, otherwise the
            // plain text.
            Console.WriteLine("Body: " + (sendOptions.EMailBodyFormat == BodyFormat.html ? sendOptions.EMailBodyHtml : sendOptions.EMailBodyText));
            foreach (EMailAttachment attachment in sendOptions.EMailAttachments)
            {
                Console.WriteLine("Attachment: " + attachment.FilePath + " (" + attachment.Display + ")");
            }
            Console.WriteLine(options.GetXML(false));
            return 0;
        }
    }
}
