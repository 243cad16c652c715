/*
 * Static shortcuts to the PCB server and the focused project; the project is null whenever the
 * workspace is unset.
 */
using DXP;
using PCB;

namespace TeldeRen.Helpers
{
    public static class DXPHelper
    {
        public static IPCB_ServerInterface PcbServer => PCB.GlobalVars.PCBServer;

        public static IDXPProject GetFocusedProject()
        {
            return DXP.GlobalVars.DXPWorkSpace?.DM_FocusedProject();
        }
    }
}
