/*
 * Loads user-defined variables from an XML configuration file into the public variables list. Load
 * reads the file, parses it and walks the root element's children named Variables. A missing file,
 * a read error or an XML parse error makes it return with the list unchanged. Each call appends,
 * so loading the same file twice duplicates entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TaldaZa
{
    class VariableReplace
    {
        public List<VariableInfo> variables = new List<VariableInfo>();
        
        private void LoadXmlVariables(XmlElement elem)
        {
            string s;
            foreach (XmlElement pelem in elem.SelectNodes("*"))
            {
                s = pelem.Name.ToUpper();
                // A child element qualifies when its upper-cased name contains VAR_, so Var_1,
                // var_x and MyVar_A all count.
                if (s.Contains("VAR_"))
                {
                    VariableInfo variableInfo = new VariableInfo();
                    if (pelem.Attributes["Name"] != null)
                    {
                        variableInfo.Name = pelem.Attributes["Name"].Value;
                    }
                    if (pelem.Attributes["StartDelimiter"] != null)
                    {
                        variableInfo.StartDelimiter = pelem.Attributes["StartDelimiter"].Value;
                    }
                    if (pelem.Attributes["EndDelimiter"] != null)
                    {
                        variableInfo.EndDelimiter = pelem.Attributes["EndDelimiter"].Value;
                    }
                    if (pelem.Attributes["ReplaceVal"] != null)
                    {
                        variableInfo.ReplaceVal = pelem.Attributes["ReplaceVal"].Value;
                    }
                    // Missing attributes keep their defaults, and an entry whose Name is blank or
                    // whitespace is dropped.
                    if (variableInfo.Name.Trim().Length > 0)
                    {
                        variables.Add(variableInfo);
                    }
                }
            }
        }

        private bool LoadXml(XmlElement node)
        {
            if (node == null) return false;

            foreach (XmlElement elem in node.SelectNodes("*"))
            {

                // The Variables element name is matched case-sensitively, unlike the Var_
                // children.
                if (elem.Name == "Variables")
                {
                    LoadXmlVariables(elem);
                }                
            }

            return true;
        }

        public void Load(string configPath)
        {
            if (!File.Exists(configPath))
            {
                return;
            }
            string rezStr = "";
            try
            {
                rezStr = File.ReadAllText(configPath);
            }
            catch
            {
                return;
            }

            XmlDocument scriptDoc = new XmlDocument();
            try
            {
                scriptDoc.LoadXml(rezStr);
            }
            catch
            {
                return;
            }
            XmlElement documentXML = scriptDoc.DocumentElement;
            LoadXml(documentXML);
        }        

    }
}
