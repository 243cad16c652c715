// The host example: does Altium Designer's part on the SDK stand-in (stubs/Altium) and no more. It makes a small
// board in code, makes it the focused PCB document, loads the plug-in through PluginFactory as Altium does, sends a
// document-activated notification, runs the processes named on the command line through the client, prints what
// they changed and the messages, then shows the TeldeRen panel. The panel is WPF, so this runs on Windows.
// Usage: Host.exe [--no-panel] [process ...]; a process is "Server:Command" or "Server:Command Parameters",
// or @TextOverlap for the callback of the first TextOverlap message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSharpPlugin;
using DXP;
using PCB;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var client = new IClient();
            var workSpace = new IDXPWorkSpace();
            DXP.GlobalVars.Client = client;
            DXP.GlobalVars.DXPWorkSpace = workSpace;
            client.StartServer("PCB");
            var pcbServer = PCB.GlobalVars.PCBServer;
            var board = pcbServer.Board = MakeBoard();
            workSpace.FocusedDocument = new IDXPDocument { Kind = "PCB", FileName = board.FileName };
            Console.WriteLine("Board: " + board.FileName);
            var before = Count(board);

            new PluginFactory().InvokePluginFactory(client);
            Console.WriteLine("Modules: " + string.Join(", ", client.Modules.Select(m => m.Name)));
            Console.WriteLine("Panels: " + string.Join(", ", client.Views.Select(v => v.Name + " (" + v.Caption + ")")));
            client.SendNotification(new INotification
            {
                Type = "altium.dxp.document",
                Code = 3,
                Data = new IDataForDocumentNotification { ServerDocument = new IServerDocument { Kind = "PCB", FileName = board.FileName } }
            });

            foreach (var arg in args.Where(a => a != "--no-panel"))
            {
                string process = arg, parameters = "";
                if (arg == "@TextOverlap")
                {
                    var message = workSpace.DM_MessagesManager().Messages.FirstOrDefault(m => m.Class == "TextOverlap");
                    if (message == null)
                    {
                        Console.WriteLine("@TextOverlap: there is no TextOverlap message");
                        continue;
                    }

                    process = message.CallBackProcess;
                    parameters = message.CallBackParameters;
                }
                else if (arg.Contains(' '))
                {
                    process = arg.Substring(0, arg.IndexOf(' '));
                    parameters = arg.Substring(arg.IndexOf(' ') + 1);
                }

                var ran = client.RunProcess(process, parameters);
                Console.WriteLine($"Run {(process + " " + parameters).Trim()}: {(ran ? "enabled, ran" : "not enabled or unknown")}");
            }

            var after = Count(board);
            Console.WriteLine("Board objects (before -> after):");
            foreach (var key in before.Keys.Union(after.Keys).OrderBy(k => k))
            {
                before.TryGetValue(key, out var b);
                after.TryGetValue(key, out var a);
                Console.WriteLine($"  {key}: {b} -> {a}{(a != b ? "  changed" : "")}");
            }

            Console.WriteLine("Messages:");
            foreach (var m in workSpace.DM_MessagesManager().Messages)
            {
                Console.WriteLine($"  [{m.Class}] {m.Text.Trim()} callback: {m.CallBackProcess} {m.CallBackParameters}");
            }

            Console.WriteLine("Selected:");
            foreach (var p in board.AllObjects().Where(p => p.Selected))
            {
                var text = p as IPCB_Text;
                Console.WriteLine($"  {Kind(p)} on {p.Layer}" + (text != null ? $" '{text.Text}' at ({text.XLocation},{text.YLocation})" : ""));
            }

            if (pcbServer.ZoomedTo != null)
            {
                Console.WriteLine("Zoomed to: " + pcbServer.ZoomedTo);
            }

            var panel = client.Views.FirstOrDefault(v => v.Name == "TeldeRen");
            if (panel != null && !args.Contains("--no-panel"))
            {
                System.Windows.Forms.Application.Run(panel.Form);
            }
        }

        private static int Mm(double mm) => EDP.Utils.MMsToCoord(mm);

        private static string Kind(IPCB_Primitive p) => p.GetState_ObjectID().ToString().Substring(1).Replace("Object", "");

        private static SortedDictionary<string, int> Count(IPCB_Board board)
        {
            return new SortedDictionary<string, int>(board.AllObjects().GroupBy(p => Kind(p) + " on " + p.Layer).ToDictionary(g => g.Key, g => g.Count()));
        }

        // A 40 x 30 mm board: R1's pad and a via under an overlay track, a text over the pad, a selected solid polygon.
        private static IPCB_Board MakeBoard()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TeldeRenHost");
            Directory.CreateDirectory(folder);
            var board = new IPCB_Board { FileName = Path.Combine(folder, "Host.PcbDoc") };
            SetShape(board.BoardOutline, 0, 0, 40, 30);

            var r1 = Component("R1", "0603", 10, 10, "Value", "10k", "Tolerance", "1%");
            var c1 = Component("C1", "0805", 30, 20, "Value", "100n", "Voltage", "50V");
            board.AddPCBObject(r1);
            board.AddPCBObject(c1);
            var pad = new IPCB_Pad
            {
                Layer = TV6_Layer.eTopLayer, Name = "1", XLocation = Mm(10), YLocation = Mm(10),
                TopXSize = Mm(1.5), TopYSize = Mm(1), SolderMaskExpansion = Mm(0.05)
            };
            r1.AddPCBObject(pad);
            board.AddPCBObject(pad);
            board.AddPCBObject(new IPCB_Via { XLocation = Mm(20), YLocation = Mm(10), Size = Mm(0.8), HoleSize = Mm(0.4) });
            board.AddPCBObject(new IPCB_Track { Layer = TV6_Layer.eTopOverlay, X1 = Mm(5), Y1 = Mm(10), X2 = Mm(25), Y2 = Mm(10), Width = Mm(0.2) });
            board.AddPCBObject(new IPCB_Text { Layer = TV6_Layer.eTopOverlay, Text = "R1", XLocation = Mm(9.5), YLocation = Mm(9.8), Size = Mm(1), Width = Mm(0.15) });

            var polygon = new IPCB_Polygon { Layer = TV6_Layer.eTopLayer, PolyHatchStyle = TPolyHatchStyle.ePolySolid, Selected = true };
            SetShape(polygon, 25, 2, 35, 8);
            polygon.Rebuild();
            board.AddPCBObject(polygon);
            return board;
        }

        private static void SetShape(IPCB_Polygon polygon, double x1, double y1, double x2, double y2)
        {
            var corners = new[] { x1, y1, x2, y1, x2, y2, x1, y2 };
            polygon.SetState_PointCount(4);
            for (var i = 0; i < 4; i++)
            {
                polygon.SetState_Segments(i, new PolySegment { Kind = TPolySegmentType.ePolySegmentLine, Vx = Mm(corners[2 * i]), Vy = Mm(corners[2 * i + 1]) });
            }
        }

        private static IPCB_Component Component(string designator, string footprint, double x, double y, params string[] parameters)
        {
            var component = new IPCB_Component { Layer = TV6_Layer.eTopLayer, XLocation = Mm(x), YLocation = Mm(y), Pattern = footprint };
            component.Name.Text = designator;
            component.Comment.Text = parameters[1];
            for (var i = 0; i + 1 < parameters.Length; i += 2)
            {
                component.Parameters.Add(new IPCB_Parameter { Name = parameters[i], Value = parameters[i + 1] });
            }

            return component;
        }
    }
}
