/*
 * Holds one static enabled flag under a control-like class name.
 */
using System.Windows.Forms;
namespace BmsApplication.Service.CAN.PCAN
{
    class btnRelease
    {
        public static bool Enabled;
    }
}
