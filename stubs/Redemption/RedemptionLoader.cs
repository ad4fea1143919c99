/*
 * Stands in for Redemption's RedemptionLoader (which loads Redemption.dll without registration):
 * it creates the Redemption stand-in objects, which work over the Outlook stand-in.
 */
namespace Redemption
{
    using Interop.Redemption;

    public static class RedemptionLoader
    {
        public static RDOSession new_RDOSession()
        {
            return new RDOSession();
        }

        public static SafeMailItem new_SafeMailItem()
        {
            return new SafeMailItem();
        }

        public static SafeInspector new_SafeInspector()
        {
            return new SafeInspector();
        }
    }
}
