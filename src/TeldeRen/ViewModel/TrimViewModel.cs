using TeldeRen.Helpers;
using ClipperLib;
using DXP;
using System;
using PCB;

using System.Windows.Input;

using log4net;
using System.Reflection;
using Altium.Controls.Wpf;
using System.Collections.Generic;

namespace TeldeRen.ViewModel
{
    public partial class TrimViewModel : ViewModelBase
    {
        private int m_Trimexpansion;
        private int m_Neckwidth;
        private int m_Minholesize;
        private bool m_Trimneck;
        private bool m_Trimholesize = true;
        private ICommand _trimCommand;
        private bool _openMessages;

        public PanelViewModel Parent { get; set; }
        private TeldeRen.Helpers.Units.Unit unit = Helpers.Units.Unit.mm;
        public TrimViewModel(PanelViewModel panelViewModel)
        {
            m_Trimexpansion = EDP.Utils.MMsToCoord(0.15);
            m_Neckwidth = EDP.Utils.MMsToCoord(0.2);
            m_Minholesize = EDP.Utils.MMsToCoord(0.2);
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
                RaisePropertyChanged(nameof(NeckWidth));
                RaisePropertyChanged(nameof(TrimExpansion));
                RaisePropertyChanged(nameof(MinHoleSize));
            }
        }

        public bool TrimNeck
        {
            get { return m_Trimneck; }
            set
            {
                if (m_Trimneck == value)
                    return;
                m_Trimneck = value;
                RaisePropertyChanged(nameof(TrimNeck));
            }
        }

        public bool TrimHoleSize
        {
            get { return m_Trimholesize; }
            set
            {
                if (m_Trimholesize == value)
                    return;
                m_Trimholesize = value;
                RaisePropertyChanged(nameof(TrimHoleSize));
            }
        }

        public string TrimExpansion
        {
            get { return $"{Units.ToBoardUnit(m_Trimexpansion, Unit)}{Unit.ToString()}"; }

            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    m_Trimexpansion = Math.Abs(val);
                }
            }
        }

        public string NeckWidth
        {
            get { return $"{Units.ToBoardUnit(m_Neckwidth, Unit)}{Unit.ToString()}"; }
            
            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    m_Neckwidth = Math.Abs(val);
                }
            }
        }

        public string MinHoleSize
        {
            get { return $"{Units.ToBoardUnit(m_Minholesize, Unit)}{Unit.ToString()}"; }

            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    m_Minholesize = Math.Abs(val);
                }
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ICommand TrimCommand
        {
            get
            {
                return _trimCommand ?? (_trimCommand = new RelayCommand<object>(RunTrim));
            }
        }

        public void RunTrim(object arg)
        {
            var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                _openMessages = false;
                DXP.GlobalVars.DXPWorkSpace.DM_MessagesManager().BeginUpdate();
                DXP.GlobalVars.DXPWorkSpace.DM_MessagesManager().ClearMessagesOfClass("TextOverlap");
                InternalCommand_Trim(TV6_Layer.eTopLayer, TV6_Layer.eTopOverlay);
                InternalCommand_Trim(TV6_Layer.eBottomLayer, TV6_Layer.eBottomOverlay);
                DXP.GlobalVars.DXPWorkSpace.DM_MessagesManager().EndUpdate();

                if (_openMessages)
                    DXP.GlobalVars.DXPWorkSpace.DM_ShowMessageView();
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            }
        }

        private struct TrimContext
        {
            public TV6_Layer overlay;
            public TrimViewModel viewModel;
            public PCB.IPCB_ContourMaker maker;
            public int exp;
            public TV6_Layer side;
            public List<List<IntPoint>> intermain;
            public PCB.IPCB_Board pcbBoard;
            public PCB.IPCB_ServerInterface pcbServer;
        };

        private PCB.IPCB_GeometricPolygon PadContour(PCB.IPCB_Pad pad, ref TrimContext context)
        {
            {
                var holeSize = pad.GetState_HoleSize()/2;

                var expPad = pad.GetState_SolderMaskExpansion();
                if (context.overlay == TV6_Layer.eTopOverlay && pad.GetState_IsTenting_Top())
                {
                    if (TrimHoleSize && holeSize < (m_Minholesize / 2)) return null;
                    if (holeSize > 0)
                        return PCB.IPCB_ContourMakerHelper.MakeContour_2(context.maker, pad, context.exp, TV6_Layer.eDrillDrawing);
                    return null;
                }
                else if (context.overlay == TV6_Layer.eBottomOverlay && pad.GetState_IsTenting_Bottom())
                {
                    if (TrimHoleSize && holeSize < (m_Minholesize / 2)) return null;
                    if (holeSize > 0)
                        return PCB.IPCB_ContourMakerHelper.MakeContour_2(context.maker, pad, context.exp, TV6_Layer.eDrillDrawing);
                    return null;
                }
                else
                {
                    if (expPad >= 0)
                        return PCB.IPCB_ContourMakerHelper.MakeContour_2(context.maker, pad, context.exp + expPad, context.side);
                    return PCB.IPCB_ContourMakerHelper.MakeContour_2(context.maker, pad, context.exp, context.side);
                }

            }
        }

        private PCB.IPCB_GeometricPolygon ViaContour(PCB.IPCB_Via via, ref TrimContext context)
        {
            {
                var holeSize = via.GetState_HoleSize()/2;
                var viaSize = via.GetState_Size()/2;
                var expVia = via.GetState_SolderMaskExpansion();
                if (context.overlay == TV6_Layer.eTopOverlay && via.GetState_IsTenting_Top())
                {
                    if (TrimHoleSize && holeSize < (m_Minholesize / 2)) return null;
                    return PCB.IPCB_ContourMakerHelper.MakeContour_4(context.maker, via, context.exp - (viaSize-holeSize), context.side);
                }
                else if (context.overlay == TV6_Layer.eBottomOverlay && via.GetState_IsTenting_Bottom())
                {
                    if (TrimHoleSize && holeSize < (m_Minholesize / 2)) return null;
                    return PCB.IPCB_ContourMakerHelper.MakeContour_4(context.maker, via, context.exp - (viaSize - holeSize), context.side);
                }
                else
                {
                    if (expVia >= 0)
                        return PCB.IPCB_ContourMakerHelper.MakeContour_4(context.maker, via, context.exp + expVia, context.side);
                    return PCB.IPCB_ContourMakerHelper.MakeContour_4(context.maker, via, context.exp, context.side);
                }

            }
        }

        private void TrimPrimitive(PCB.TV6_Layer tv6Layer, PCB.IPCB_Primitive pcbPrimitive, PCB.IPCB_ContourMaker pcbContourMaker, ref TrimContext context)
        {
            IPCB_GeometricPolygon pcbGeoPoly = null;
            var ti = PCB.IPCB_PrimitiveHelper.GetState_ObjectID(pcbPrimitive);

            if (ti == PCB.TObjectId.eTrackObject)
            {
                {
                    var p = pcbPrimitive as PCB.IPCB_Track;
                    if(p!=null)
                       pcbGeoPoly = PCB.IPCB_ContourMakerHelper.MakeContour_1(pcbContourMaker,p,0, context.overlay);
                }
            }
            else if (ti == PCB.TObjectId.eArcObject)
            {
                {
                    var p = pcbPrimitive as PCB.IPCB_Arc;
                    if (p != null)
                    {
                        pcbGeoPoly = PCB.IPCB_ContourMakerHelper.MakeContour_5(pcbContourMaker, p,0, context.overlay);
                        pcbGeoPoly.GetState_Count();
                    }
                }
            }
            else if (ti == PCB.TObjectId.eFillObject)
            {
                {
                    var p = pcbPrimitive as PCB.IPCB_Fill;
                    if (p != null)
                        pcbGeoPoly = PCB.IPCB_ContourMakerHelper.MakeContour_3(pcbContourMaker, p, 0, context.overlay);
                    }
            }
            else if (ti==PCB.TObjectId.eRegionObject)
            {
                var p = (pcbPrimitive as PCB.IPCB_Region);
                pcbGeoPoly = PCB.IPCB_ContourMakerHelper.MakeContour_6(pcbContourMaker, p, 0, context.overlay);
            }
            else if (ti == PCB.TObjectId.eTextObject)
            {
                {
                    var p = pcbPrimitive as PCB.IPCB_Text;
                    if (p != null)
                        pcbGeoPoly = PCB.IPCB_ContourMakerHelper.MakeContour_7(pcbContourMaker, p, 0, context.overlay);
                    }
            }
            
            if (pcbGeoPoly != null)
            {
                Clipper cl = new Clipper();
                cl.AddPaths(context.intermain, PolyType.ptClip, true);

                for (int p = 0; p < pcbGeoPoly.GetState_Count(); p++)
                {
                    PCB.IPCB_Contour pcbContour = PCB.IPCB_GeometricPolygonHelper.GetState_Contour(pcbGeoPoly, p);
                    var betterPath = new List<IntPoint>();
                    for (int k = 0; k <= pcbContour.GetState_Count(); k++)
                        betterPath.Add(new IntPoint { X = pcbContour.GetState_PointX(k), Y = pcbContour.GetState_PointY(k) });
                    cl.AddPath(betterPath, PolyType.ptSubject, true);
                }

                var solution = new List<List<IntPoint>>();
                cl.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                if (solution.Count > 0)
                {
                    if (ti == PCB.TObjectId.eTextObject)
                    {
                        var t = pcbPrimitive as PCB.IPCB_Text;
                        if (t != null)
                        {
                            DXP.GlobalVars.DXPWorkSpace.DM_MessagesManager().AddMessage("TextOverlap", $"Text overlap. Text='{t.GetState_Text()}' Position=({t.GetState_XLocation()},{t.GetState_YLocation()}) ", "TeldeRen.Trim", context.pcbBoard.GetState_FileName(), "TeldeRen:SelectPCBText", $"X={t.GetState_XLocation()}|Y={t.GetState_YLocation()}", DXPConstant.ImageIndexErrorLevels[1], false);
                            _openMessages = true;
                        }
                    }
                    else
                    {

                        context.pcbBoard.RemovePCBObject(pcbPrimitive);
                        PolyTree mres = new PolyTree();
                        cl.Execute(ClipType.ctIntersection, mres, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                        PolyTree neckresult = new PolyTree();
                        ClipperOffset coffset = new ClipperOffset(2.0, 0.25);
                        if (TrimNeck)
                        {

                            var neckresa = Clipper.PolyTreeToPaths(mres);
                            int oxsize = Math.Abs(m_Neckwidth / 2);
                            var solution2 = new List<List<IntPoint>>();
                            coffset.AddPaths(neckresa, JoinType.jtMiter, EndType.etClosedPolygon);
                            coffset.Execute(ref solution2, -oxsize);
                            coffset.Clear();

                            coffset.AddPaths(solution2, JoinType.jtMiter, EndType.etClosedPolygon);
                            coffset.Execute(ref neckresult, oxsize);
                        }
                        else
                            neckresult = mres;

                        foreach (PolyNode node in neckresult.Childs)
                        {
                            PCB.IPCB_Region newRegion = (PCB.IPCB_Region)PCB.IPCB_ServerInterfaceHelper.PCBObjectFactory(context.pcbServer, PCB.TObjectId.eRegionObject, PCB.TDimensionKind.eNoDimension, PCB.TObjectCreationMode.eCreateDefault);

                            //create region
                            newRegion.SetState_V7Layer(new PCB.V7_Layer(tv6Layer));

                            PCB.IPCB_ContourUtilities contourutil = PCB.IPCB_ServerInterfaceHelper.PCBContourUtilities(context.pcbServer);
                            PCB.IPCB_GeometricPolygon newpoly = PCB.IPCB_ServerInterfaceHelper.PCBGeometricPolygonFactory(context.pcbServer);
                            PCB.IPCB_Contour oPcbContour = PCB.IPCB_ServerInterfaceHelper.PCBContourFactory(context.pcbServer);

                            foreach (IntPoint p in node.Contour)
                                oPcbContour.AddPoint((int)p.X, (int)p.Y);

                            PCB.IPCB_GeometricPolygonHelper.AddContour(newpoly, oPcbContour);

                            foreach (PolyNode xnode in node.Childs)
                            {
                                if (xnode.IsHole)
                                {
                                    PCB.IPCB_Contour hole = PCB.IPCB_ServerInterfaceHelper.PCBContourFactory(context.pcbServer);
                                    foreach (IntPoint p in xnode.Contour)
                                        hole.AddPoint((int)p.X, (int)p.Y);

                                    contourutil.ClipSetContour(PCB.TSetOperation.ePolygonSet_Difference, newpoly, hole, newpoly);
                                }
                            }


                            newRegion.SetGeometricPolygon(newpoly);
                            newRegion.GraphicallyInvalidate();

                            var comp = PCB.IPCB_PrimitiveHelper.GetState_Component(pcbPrimitive);
                            if(comp!=null)
                                newRegion.SetState_Component(comp);

                            context.pcbBoard.AddPCBObject(newRegion);
                            context.pcbBoard.DispatchMessage(context.pcbBoard, null, (ushort)TPCB_Message.eReceiveSubject, newRegion);
                        }
                    }

                }
            }
        }

    }
}
