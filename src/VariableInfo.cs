/*
 * Holds one variable as read from the Variables section of the configuration: its name, start and
 * end delimiters, and replacement value. ToString wraps the name in percent signs, so NAME shows
 * as %NAME%. The copy constructor copies all four values.
 */
using System.Windows.Forms;

namespace TaldaZa
{
    public class VariableInfo
    {
        public string Name
        {
            get;
            set;
        }

        public string StartDelimiter
        {
            get;
            set;
        }

        public string EndDelimiter
        {
            get;
            set;
        }

        public string ReplaceVal
        {
            get;
            set;
        }

        public VariableInfo()
        {
            StartDelimiter = EndDelimiter = Name = "";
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
}
