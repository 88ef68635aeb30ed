/*
 * Plain stand-ins for Outlook's Application and its MAPI helper's RDOSession, host programs that
 * these machines lack. They only let EMailOptions and SendEMailOptions carry them.
 */
namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
    }
}

namespace Redemption
{
    public class RDOSession
    {
    }
}
