using System;
using System.Collections.Generic;
using System.Drawing;
using ClipperLib;

using PCB;

using log4net;
using System.Reflection;

using TeldeRen.Helpers;

namespace TeldeRen.ViewModel
{
    public class QrViewModel : ViewModelBase
    {
        private string m_codetype = "QR Code";
        private string m_layer = "TopOverlay";
        private int m_Size;
        private bool m_Invert = true;
       
	public int[,] bitarray2D;
        public PanelViewModel Parent { get; set; }


        PCB.IPCB_ServerInterface _pcbServer;
        PCB.IPCB_Board _pcbBoard;

        private TeldeRen.Helpers.Units.Unit unit = Helpers.Units.Unit.mm;
        public QrViewModel(PanelViewModel panelViewModel)
        {
            m_Size = EDP.Utils.MMsToCoord(10);
            Parent = panelViewModel;
        }

        public TeldeRen.Helpers.Units.Unit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                if (unit == value)
                    return;

                unit = value;
                RaisePropertyChanged(nameof(Size));
            }
        }

        public string CodeType
        {
            get { return m_codetype; }
            set
            { m_codetype = value;
            }
        }

        public bool Invert
        {
            get { return m_Invert; }
            set { 
                m_Invert = value;
                RaisePropertyChanged(nameof(Invert));
            }
        } 
        
        public string Layer
        {
            get
            {
                return m_layer;
            }
            set
            {
                m_layer = value;
            }
         }

        public string Size
        {
            get { return $"{Units.ToBoardUnit(m_Size, Unit)}{Unit.ToString()}"; }
            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    if (Math.Abs(val) < EDP.Utils.MMsToCoord(3))
                    {
                        val = EDP.Utils.MMsToCoord(3);
                    }

                    m_Size = Math.Abs(val);
                }
            }
        }

        public string Text{get;set;}

        public void Insert()
        {
            _pcbServer = TeldeRen.Helpers.DXPHelper.PcbServer;
            _pcbBoard = _pcbServer.GetCurrentPCBBoard();
            if (_pcbBoard == null) return;

            List<List<IntPoint>> inter = new List<List<IntPoint>>();
            PolyTree unionResult = new PolyTree();
            List<List<IntPoint>> itemstounion = new List<List<IntPoint>>();

            bool inverse = Layer != "TopOverlay";

            int blockSize = m_Size / bitarray2D.GetLength(0);

            for (int i = 0; i < bitarray2D.GetLength(0); i++)
            {
                for (int j = 0; j < bitarray2D.GetLength(1); j++)
                {
                    var pixel = bitarray2D[i, j];
                    if (inverse) pixel = bitarray2D[bitarray2D.GetLength(0) - 1 - i, j];
                    if (pixel == (m_Invert ? 0 : 1))
                    {

                        List<IntPoint> rect = new List<IntPoint>();
                        rect.Add(new IntPoint(i * blockSize, j * blockSize));
                        rect.Add(new IntPoint(i * blockSize, j * blockSize + blockSize));
                        rect.Add(new IntPoint(i * blockSize + blockSize, j * blockSize + blockSize));
                        rect.Add(new IntPoint(i * blockSize + blockSize, j * blockSize));

                        itemstounion.Add(rect); //overlap possibility
                    }
                }
            }

            // Create component
            PCB.IPCB_Component comp = Create(m_codetype, Text);

            if (comp == null) return;

            Clipper union = new Clipper();
            union.AddPaths(inter, PolyType.ptSubject, true);
            union.AddPaths(itemstounion, PolyType.ptClip, true);

            union.Execute(ClipType.ctUnion, unionResult, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            List<PCB.IPCB_Primitive> regions = new List<PCB.IPCB_Primitive>();
            foreach (PolyNode node in unionResult.Childs)
            {
                ProcessChild(node, comp, ref regions);
            }

            int mx = 0;
            int my = 0;

            _pcbBoard.DispatchMessage(null, null, (ushort)TPCB_Message.eBoardBeginModify, null);

            var newcomp = Place(comp, out mx, out my);

            if (newcomp != null)
            {
                int unionid = GetUniqueUnion();
                foreach (PCB.IPCB_Primitive reg in regions)
                {
                    reg.MoveByXY(mx, my);
                    reg.SetState_UnionIndex(unionid);
                    _pcbBoard.AddPCBObject(reg);
                    _pcbBoard.DispatchMessage(_pcbBoard, null, (ushort)TPCB_Message.eReceiveSubject, reg);
                }
            }

            _pcbBoard.DispatchMessage(null, null, (ushort)TPCB_Message.eBoardEndModify, null);

            regions.Clear();
        }


        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private void ProcessChild(PolyNode toplevel, PCB.IPCB_Component comp, ref List<PCB.IPCB_Primitive> regions)
        {

            PCB.IPCB_Region newRegion = (PCB.IPCB_Region)PCB.IPCB_ServerInterfaceHelper.PCBObjectFactory(_pcbServer, PCB.TObjectId.eRegionObject, PCB.TDimensionKind.eNoDimension, PCB.TObjectCreationMode.eCreateDefault);
            //create region
            newRegion.SetState_Layer((m_layer == "TopOverlay") ? TV6_Layer.eTopOverlay : TV6_Layer.eBottomOverlay);

            PCB.IPCB_ContourUtilities contourutil = PCB.IPCB_ServerInterfaceHelper.PCBContourUtilities(_pcbServer);
            PCB.IPCB_GeometricPolygon newpoly = PCB.IPCB_ServerInterfaceHelper.PCBGeometricPolygonFactory(_pcbServer);
            PCB.IPCB_Contour oPcbContour = PCB.IPCB_ServerInterfaceHelper.PCBContourFactory(_pcbServer);

            foreach (IntPoint p in toplevel.Contour)
                oPcbContour.AddPoint((int)p.X, (int)p.Y);

            PCB.IPCB_GeometricPolygonHelper.AddContour(newpoly, oPcbContour);
            
            foreach (PolyNode node in toplevel.Childs)
            {
                if (node.IsHole)
                {
                    PCB.IPCB_Contour hole = PCB.IPCB_ServerInterfaceHelper.PCBContourFactory(_pcbServer);
                    foreach (IntPoint p in node.Contour)
                        hole.AddPoint((int)p.X, (int)p.Y);

                    contourutil.ClipSetContour(PCB.TSetOperation.ePolygonSet_Difference, newpoly, hole, newpoly);

                    foreach (PolyNode childnode in node.Childs)
                    {
                        ProcessChild(childnode, comp, ref regions);
                    }
                }
            }


            newRegion.SetGeometricPolygon(newpoly);
            newRegion.GraphicallyInvalidate();

            //add cloned object to regions list
            regions.Add(PCB.IPCB_PrimitiveHelper.Replicate(newRegion));

            PCB.IPCB_Group group = (PCB.IPCB_Group)comp;
            group.AddPCBObject(newRegion);
        }

        internal PCB.IPCB_Component Create(string name = "code", string desc="")
        {
            PCB.IPCB_Component oPcb_Component = (PCB.IPCB_Component)PCB.IPCB_ServerInterfaceHelper.PCBObjectFactory(PCB.GlobalVars.PCBServer, PCB.TObjectId.eComponentObject, PCB.TDimensionKind.eNoDimension, PCB.TObjectCreationMode.eCreateDefault);

            if (oPcb_Component == null)
            {
                Log.Error("Error insert code");
                return null;
            }

            oPcb_Component.SetState_Pattern(name);
            oPcb_Component.SetState_FootprintDescription(desc);
            oPcb_Component.SetState_XLocation(-1);
            oPcb_Component.SetState_YLocation(-1);

            oPcb_Component.SetState_Layer((m_layer == "TopOverlay") ? TV6_Layer.eTopOverlay : TV6_Layer.eBottomOverlay);
            oPcb_Component.SetState_PrimitiveLock(true);
            oPcb_Component.SetState_LockStrings(true);
            oPcb_Component.SetState_Moveable(true);
            oPcb_Component.SetState_NameOn(false);
            oPcb_Component.SetState_ComponentKind(EDP.TComponentKind.eComponentKind_Graphical);
            return oPcb_Component;
        }

        private static PCB.IPCB_Component Place(PCB.IPCB_Component component, out int x, out int y)
        {
            IPCB_ServerInterface pcbServer = PCB.GlobalVars.PCBServer;
            IPCB_Board pcbBoard = pcbServer?.GetCurrentPCBBoard();

            if (pcbBoard == null)
            {
                x = -1;
                y = -1;
                return null;
            }

            PCB.IPCB_Board sourceBoard = pcbBoard;
            DXP.Utils.RunCommand("PCB:DeSelect", "Scope=All");

            component.SetState_Board(sourceBoard);
            sourceBoard.AddPCBObject(component);

            component.SetState_Selected(true);
            DXP.Utils.RunCommand("PCB:PlaceComponent", "RepositionSelected=True");

            if (component.GetState_XLocation().Equals(-1) || component.GetState_YLocation().Equals(-1))
            {
                pcbBoard.RemovePCBObject(component);
                x = -1;
                y = -1;
                component = null;
            }
            else
            {
                x = component.GetState_XLocation();
                y = component.GetState_YLocation();
                pcbBoard.RemovePCBObject(component);
            }

            return component;
        }

        private int GetUniqueUnion()
        {
            Random rnd = new Random();
            return rnd.Next(50000, 70000);
        }

    }
}
