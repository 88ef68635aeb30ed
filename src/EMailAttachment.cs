/*
 * One file attached to a message: its path and the name it is shown and zipped under.
 */
namespace TaldaZa
{
    public class EMailAttachment
    {
        public string FilePath
        {
            get;
            set;
        }

        public string Display
        {
            get;
            set;
        }

        public EMailAttachment()
        {
            FilePath = Display = "";
        }

        public EMailAttachment(string filePath, string display)
        {
            FilePath = filePath;
            Display = display;
        }
    }
}
