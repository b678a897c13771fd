/*
 * Holds one static checked flag under a control-like class name.
 */
using System.Windows.Forms;

namespace BmsApplication.Service.CAN.PCAN
{
    class chbFD
    {
        public static bool Checked;
    }
}
