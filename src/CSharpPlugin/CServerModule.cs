/*
 * Hosts the plug-in's PCB tools panel inside the DXP client and exposes two commands. The
 * constructor builds the WinForms panel form, puts a WPF control bound to one shared
 * PanelViewModel inside it, and registers the panel with both the module and the client. The Trim
 * command and document notifications act on that same view model, while SelectPCBText works
 * directly on the current board. Both commands share GetState_PCB, so they are enabled only while
 * a PCB document has focus.
 */
using System;
using System.Runtime.InteropServices;
using TeldeRen.Helpers;
using TeldeRen.ViewModel;
using DXP;
using PCB;

namespace CSharpPlugin
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class CServerModule : ServerModule
    {
        /// <summary>
        /// Single view model shared by the panel form, the hosted control, the Trim command and
        /// notification handling; it is created once, in the constructor.
        /// </summary>
        private PanelViewModel _viewmodel;

        public CServerModule(IClient argClient, string argName)
            : base(argClient, argName)
        {
            TeldeRen.ToolsPanelForm page = new TeldeRen.ToolsPanelForm();
            TeldeRen.ToolsPanelView panel = new TeldeRen.ToolsPanelView(page, "TeldeRen", TeldeRen.ToolsPanelView.PanelCaption);
            _viewmodel = new PanelViewModel();
            page.SetHostContent(new TeldeRen.Views.PanelControl(_viewmodel));

            // The form must get the view model before it is shown, because its visibility handler
            // calls Visible and Update on it.
            page.SetViewModel(_viewmodel);
            AddServerView(panel);
            DXP.GlobalVars.Client.AddServerView(panel);
        }

        protected override void InitializeCommands()
        {
            ((CommandLauncher)CommandLauncher).RegisterCommand("Trim", CommandTrim, GetState_PCB);
            ((CommandLauncher)CommandLauncher).RegisterCommand("SelectPCBText", CommandSelectPCBText, GetState_PCB);
        }

        /// <summary>
        /// Expects parameters such as "X=1000|Y=2000". Segments are split on '|', and the text
        /// after '=' in segments starting with X or Y is kept, giving x "1000" and y "2000". A
        /// later segment with the same letter overwrites an earlier one.
        /// </summary>
        private void CommandSelectPCBText(IServerDocumentView argcontext, ref string argParameters)
        {
            string[] args = argParameters.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            string x = string.Empty;
            string y = string.Empty;
            foreach (var arg in args)
            {
                if (arg.StartsWith("X"))
                {
                    x = arg.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                }

                if (arg.StartsWith("Y"))
                {
                    y = arg.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                }
            }

            // Deselection runs before parsing is checked, so parameters that do not parse as whole
            // numbers leave the board with nothing selected.
            Utils.RunCommand("PCB:DeSelect", "Scope=All");
            long xpos, ypos;
            if (Int64.TryParse(x, out xpos) && Int64.TryParse(y, out ypos))
            {
                var obj = PcbHelper.GetBoardPrimitives(IPCB_ServerInterfaceHelper.GetCurrentPCBBoard(DXPHelper.PcbServer),
                    null, new TObjectSet(new[] { TObjectId.eTextObject }));
                foreach (var textPrimitive in obj)
                {
                    if (textPrimitive.GetState_ObjectID() == TObjectId.eTextObject)
                    {
                        if (textPrimitive is IPCB_Text)
                        {
                            var pcb_Text = textPrimitive as IPCB_Text;
                            // Only an exact coordinate match selects a text. The first match is
                            // zoomed to and the loop stops, so other texts at the same point stay
                            // unselected.
                            if (pcb_Text.GetState_XLocation() == xpos &&
                                pcb_Text.GetState_YLocation() == ypos)
                            {
                                pcb_Text.SetState_Selected(true);
                                Utils.RunCommand("PCB:Zoom", "Action=Selected");
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No document kinds are served by this module, so it never creates a document instance.
        /// </summary>
        protected override IServerDocument NewDocumentInstance(string argKind, string argFileName)
        {
            return null;
        }
        
        private void CommandTrim(IServerDocumentView argContext, ref string argParameters)
        {
            // Delegates to the trim view model with a null argument; the command parameters are
            // not used.
            _viewmodel.TrimViewModel.RunTrim(null);
        }

        /// <summary>
        /// Visible is always set. Enabled is true only when the focused document's kind is exactly
        /// "PCB", a case-sensitive test. When no document has focus, the empty string is compared
        /// and the command is disabled.
        /// </summary>
        private static void GetState_PCB(IServerDocumentView argcontext, ref string argparameters, ref bool enabled, ref bool @checked, ref bool visible, ref string caption, ref string imagefile)
        {
            IDXPDocument document = IDXPWorkSpaceHelper.DM_FocusedDocument(DXP.GlobalVars.DXPWorkSpace);
            string text = document != null ? document.DM_DocumentKind() : "";
            visible = true;
            enabled = text.Equals("PCB");
        }

        protected override void ReceiveNotificationImpl(INotification ntf)
        {
            if (ntf == null)
            {
                return;
            }

            IDataForDocumentNotification data = null;
            IServerDocument serverDocPCB = null;
            try
            {
                // The base handler runs first for every notification; only document-type
                // notifications continue past the type check.
                base.ReceiveNotificationImpl(ntf);
                int code = ntf.GetNotificationCode();
                if (!(ntf.GetNotificationType() == "altium.dxp.document"))
                {
                    return;
                }

                data = ntf.GetNotificationData() as IDataForDocumentNotification;
                if (data == null)
                {
                    return;
                }

                serverDocPCB = data.GetServerDocument();
                if (serverDocPCB == null)
                {
                    return;
                }

                if (string.Equals(serverDocPCB.GetKind(), "PCB", StringComparison.OrdinalIgnoreCase))
                {
                    switch (code)
                    {
                        case NotificationCode.DocumentNotificationCode.DocumentActivating:
                        case NotificationCode.DocumentNotificationCode.DocumentProjectActivating:
                        case NotificationCode.DocumentNotificationCode.DocumentLoading:
                            // The view model is refreshed only if the GUI manager reports the
                            // panel open by its name and the view model has marked itself visible,
                            // so a hidden panel is not updated.
                            var panel = IClientHelper.GetGUIManager(DXP.GlobalVars.Client);
                            if (panel != null && panel.GetPanelIsOpen(TeldeRen.ToolsPanelView.PanelName) &&
                                _viewmodel.Visible)
                            {
                                _viewmodel.Update();
                                _viewmodel.UpdateTitle();
                            }

                            break;
                    }
                }

                if (string.Equals(serverDocPCB.GetKind(), "PcbProject", StringComparison.OrdinalIgnoreCase))
                {
                    if (code == NotificationCode.DocumentNotificationCode.ProjectVariantChanged)
                    {
                        _viewmodel.UpdateTitle();
                    }
                }
            }
            finally
            {
                // Runs on every exit after the null check, including early returns, and releases
                // the COM references for the document, the notification data and the notification
                // itself.
                if (serverDocPCB != null && Marshal.IsComObject(serverDocPCB))
                {
                    Marshal.ReleaseComObject(serverDocPCB);
                }

                if (data != null && Marshal.IsComObject(data))
                {
                    Marshal.ReleaseComObject(data);
                }

                if (Marshal.IsComObject(ntf))
                {
                    Marshal.ReleaseComObject(ntf);
                }
            }
        }
    }
}
