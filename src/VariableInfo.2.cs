/*
 * Turns placeholder definitions into lists of tokens. VariableReplace reads an XML file and builds
 * a VariableInfo for each qualifying element under a root child named Variables, each carrying a
 * name, two delimiters and a replacement value. Variables seeds a fixed set of built-in
 * percent-wrapped tokens and appends one token per dictionary entry, marked additional and
 * carrying that entry's value. Variable normalizes every token text to exactly one percent sign on
 * each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;


namespace TaldaZa
{
    public class VariableInfo
    {
        public string Name { get; set; }
        public string StartDelimiter { get; set; }
        public string EndDelimiter { get; set; }
        public string ReplaceVal { get; set; }

        public VariableInfo()
        {
            // ReplaceVal is left null by this constructor. The copy constructor copies it.
            Name = StartDelimiter = EndDelimiter = "";
        }
        public VariableInfo(VariableInfo vi)
        {
            Name = vi.Name;
            StartDelimiter = vi.StartDelimiter;
            EndDelimiter = vi.EndDelimiter;
            ReplaceVal = vi.ReplaceVal;
        }

        public override string ToString()
        {
            return "%" + Name + "%";
        }
    }

    class VariableReplace
    {
        /// <summary>
        /// Each call to Load appends to this list without clearing it, so loading the same file
        /// twice adds every variable again.
        /// </summary>
        public List<VariableInfo> variables = new List<VariableInfo>();
        private void LoadXmlVariables(XmlElement elem)
        {
            foreach (XmlElement item in elem.SelectNodes("*"))
            {
                string name = item.Name;
                name = name.ToUpper();
                // The match ignores case and can fall anywhere in the element name, so both var_1
                // and MyVar_Date qualify.
                if (name.Contains("Var_".ToUpper()))
                {
                    VariableInfo vi = new VariableInfo();
                    if (item.Attributes["Name"] != null)
                    {
                        vi.Name = item.Attributes["Name"].Value;
                    }
                    if (item.Attributes["StartDelimiter"] != null)
                    {
                        vi.StartDelimiter = item.Attributes["StartDelimiter"].Value;
                    }
                    if (item.Attributes["EndDelimiter"] != null)
                    {
                        vi.EndDelimiter = item.Attributes["EndDelimiter"].Value;
                    }
                    if (item.Attributes["ReplaceVal"] != null)
                    {
                        vi.ReplaceVal = item.Attributes["ReplaceVal"].Value;
                    }
                    
                    // Elements with no Name attribute, or a name of only spaces, are dropped;
                    // absent attributes keep the constructor defaults.
                    if (vi.Name.Trim().Length > 0)
                    {
                        variables.Add(vi);
                    }
                }
            }
        }
        private bool LoadXml(XmlElement node)
        {
            if (node == null) return false;
            foreach (XmlElement item in node.SelectNodes("*"))
            {
                // Only direct children of the root named exactly Variables, with that casing, are
                // read; several such children are all loaded in document order.
                if (item.Name == "Variables")
                {
                    LoadXmlVariables(item);
                }
            }
            return true;
        }

        public void Load(string configPath)
        {
            string strpath = configPath;
            
            // A missing file, a read error or invalid XML each return with the list unchanged and
            // no error reported; the result of LoadXml is not used.
            if (!File.Exists(strpath))
            {
                return;
            }
            string doc = "";
            try
            {
                doc = File.ReadAllText(strpath);
            }
            catch
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            try
            {
                document.LoadXml(doc);
            }
            catch
            {
                return;
            }
            XmlElement documentElement = document.DocumentElement;
            bool bRes = LoadXml(documentElement);

        }
    }

    public class Variables
    {


        public List<Variable> AdditionalVariables = new List<Variable>();

        public Variables(Dictionary<string, string> additionalVariables)
        {
            AdditionalVariables.Add(new Variable("%DATE%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%TIME%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%WSNAME%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%USERNAME%", true, true, true, false));
            // The Variable constructor adds the missing closing percent sign, so this entry's text
            // becomes %ATTNAME%.
            AdditionalVariables.Add(new Variable("%ATTNAME", true, true, true, false));
            AdditionalVariables.Add(new Variable("%ATTNAME_NOEXT%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%ATTCOUNT%", true, true, true, false));
            AdditionalVariables.Add(new Variable("%SUBJECT%", true, true, false, false));

            // Entries are appended after the built-ins, and a key such as DATE normalizes to
            // %DATE%, adding a second entry with the same text. Only these entries have additional
            // set, which is the flag the template replacement checks before substituting a value.
            foreach (string key in additionalVariables.Keys)
            {
                Variable newVar = new Variable(key, true, true, true, true);
                newVar.value = additionalVariables[key];
                AdditionalVariables.Add(newVar);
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
            // TrimStart and TrimEnd strip every leading and trailing percent sign, so %%TAX% and
            // TAX both become %TAX%, while an empty text gives %%.
            text = text.TrimStart(new char[] { '%' });
            text = text.TrimEnd(new char[] { '%' });
            this.text = "%" + text + "%";
            this.bodyHtml = bodyHtml;
            this.bodyTxt = bodyTxt;
            this.subject = subject;
            this.additional = additional;
        }

    }
}
