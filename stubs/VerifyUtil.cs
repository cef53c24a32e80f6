// Stand-in for the maker's registration check, which cannot be had here. Nothing can be verified
// on this machine, so it always refuses: the service stops in OnStart, as its code says.
using System;

namespace backup.service.util
{
    public class VerifyUtil
    {
        public static bool verifyRegisterInfo(out DateTime registerdate, out DateTime currentdate)
        {
            registerdate = DateTime.MinValue;
            currentdate = DateTime.Now;
            return false;
        }
    }
}
