/*
 * Holds a layer object together with its V7_Layer value, both settable.
 */
using PCB;

namespace PcbBoard
{
    public class LayerInfo
    {
        public IPCB_LayerObject LayerObject { get; set; }
        public V7_Layer V7Layer { get; set; }
    }
}
