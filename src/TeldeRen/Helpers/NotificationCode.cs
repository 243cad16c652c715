/*
 * Groups integer notification and request codes into nested sealed classes, one per category, each
 * with const ints and a static ToString that turns a code into a label. Codes are unique only
 * within their own class: 0 is DocumentLoading in one class and DocumentDataInserted in another,
 * so a caller must know the category before looking up a label. Only DocumentNotificationCode and
 * ViewNotificationCode map codes to text; every other ToString returns an empty string whatever
 * code it is given. No class here can be instantiated, so every member is used through the type
 * name.
 */
namespace TeldeRen.Helpers
{
    /// <summary>
    /// Holds no members of its own and only scopes the categories, so a code is written as
    /// NotificationCode.DocumentNotificationCode.DocumentSaved.
    /// </summary>
    public sealed class NotificationCode
    {
        //
        // Document Notification Codes
        //

        public sealed class DocumentNotificationCode
        {
            /// <summary>
            /// Values run upward from 0 with gaps, then jump to bands: 101 to 104 for workspace
            /// load and save, 200 and 201, 300 and 301, 400 to 403, and 500. A new constant needs a
            /// value not yet used in this class, because ToString switches on these constants and
            /// C# rejects two case labels with the same value.
            /// </summary>
            public const int DocumentLoading = 0;
            public const int DocumentOpening = 1;
            public const int DocumentClosing = 2;
            public const int DocumentActivating = 3;
            public const int DocumentNameChanging = 4;

            /// <summary>
            /// No constant in this class has the value 5, so ToString(5) returns an empty string.
            /// </summary>
            public const int DocumentCompiled = 6;
            public const int DocumentCompiling = 7;
            public const int DocumentBeforeClose = 8;
            public const int DocumentProjectChanged = 9;
            public const int DocumentSaved = 10;
            public const int DocumentModifiedChanged = 11;
            public const int DocumentHidden = 12;

            /// <summary>
            /// 13 and 14 are unused here; the count resumes at 15.
            /// </summary>
            public const int DocumentProjectActivating = 15;
            public const int DocumentScrapCompiling = 16;
            public const int DocumentScrapCompiled = 17;
            /// <summary>
            /// ProjectClosing has no Document prefix but sits in the same numbered run and has its
            /// own case in ToString.
            /// </summary>
            public const int ProjectClosing = 18;
            public const int DocumentClosed = 19;

            /// <summary>
            /// 20 is skipped; 21 to 27 continue the run before the jump to 101.
            /// </summary>
            public const int ProjectVariantChanged = 21;
            public const int ProjectDeviceSheetsChanged = 22;
            public const int DocumentGenerated = 23;
            public const int DocumentRemoved = 24;
            public const int DocumentPreviewUpdated = 25;
            public const int DocumentProjectPreviewGenerationStarted = 26;
            public const int DocumentProjectPreviewGenerationFinished = 27;

            /// <summary>
            /// Begin and End codes are consecutive values: load at 101 and 102, save at 103 and
            /// 104.
            /// </summary>
            public const int DocumentWorkspaceLoadBegin = 101;
            public const int DocumentWorkspaceLoadEnd = 102;
            public const int DocumentWorkspaceSaveBegin = 103;
            public const int DocumentWorkspaceSaveEnd = 104;

            public const int DocumentRouterStarted = 200;
            public const int DocumentRouterStopped = 201;

            public const int DocumentOwnershipChanged = 300;
            public const int DocumentChangedOutsideEditor = 301;

            //
            // Embedded Software documents codes
            //
            public const int DocumentSwPlatformOpened = 400;
            /// <summary>
            /// The software platform codes fill the 400 band, one value per event from 400 to 403.
            /// </summary>
            public const int DocumentSwPlatformChanged = 401;
            public const int DocumentSwPlatformOptionChanged = 402;
            public const int DocumentSwPlatformCompiled = 403;

            public const int DocumentHDLWaveSignalDeleting = 500;

            /// <summary>
            /// The private constructor and the sealed class mean nothing can create or derive an
            /// instance; members are reached only through the type name.
            /// </summary>
            private DocumentNotificationCode() { }

            /// <summary>
            /// Because it is static and takes an int, this overloads object.ToString rather than
            /// overriding it, so callers write DocumentNotificationCode.ToString(code) to get a
            /// display label.
            /// </summary>
            public static string ToString(int argCode)
            {
                // Starting from string.Empty means any code without a case, such as 5 or -1,
                // yields an empty string rather than null or an exception.
                var msg = string.Empty;

                // Each case label is a constant from above, so changing a constant's value moves
                // its label with it. For example, ToString(10) reaches the DocumentSaved case and
                // returns "Document Saved".
                switch (argCode)
                {
                    case DocumentLoading:
                        msg = "Document Loading";
                        break;
                    case DocumentOpening:
                        msg = "Document Opening";
                        break;
                    case DocumentClosing:
                        msg = "Document Closing";
                        break;
                    case DocumentActivating:
                        msg = "Document Activating";
                        break;
                    case DocumentNameChanging:
                        msg = "Document Name Changing";
                        break;

                    case DocumentCompiled:
                        msg = "Document Compiled";
                        break;
                    case DocumentCompiling:
                        msg = "Document Compiling";
                        break;
                    case DocumentBeforeClose:
                        msg = "Document Before Close";
                        break;
                    case DocumentProjectChanged:
                        msg = "Document Project Changed";
                        break;
                    case DocumentSaved:
                        msg = "Document Saved";
                        break;
                    case DocumentModifiedChanged:
                        msg = "Document Modified Changed";
                        break;
                    case DocumentHidden:
                        msg = "Document Hidden";
                        break;

                    case DocumentProjectActivating:
                        msg = "Document ProjectActivating";
                        break;
                    case DocumentScrapCompiling:
                        msg = "Document Scrap Compiling";
                        break;
                    case DocumentScrapCompiled:
                        msg = "Document Scrap Compiled";
                        break;
                    // The label for ProjectClosing begins with "Document", like the others in this
                    // run.
                    case ProjectClosing:
                        msg = "Document ProjectClosing";
                        break;
                    case DocumentClosed:
                        msg = "Document Closed";
                        break;

                    case ProjectVariantChanged:
                        msg = "Document Project Variant Changed";
                        break;
                    case ProjectDeviceSheetsChanged:
                        msg = "Document Project Device Sheet Changed";
                        break;
                    case DocumentGenerated:
                        msg = "Document Generated";
                        break;
                    case DocumentRemoved:
                        msg = "Document Removed";
                        break;
                    case DocumentPreviewUpdated:
                        msg = "Document Preview Updated";
                        break;
                    case DocumentProjectPreviewGenerationStarted:
                        msg = "Document Project Generation Started";
                        break;
                    case DocumentProjectPreviewGenerationFinished:
                        msg = "Document Project Preview Generation Finished";
                        break;

                    // Example: ToString(103) matches DocumentWorkspaceSaveBegin and returns
                    // "Document Workspace Save Begin".
                    case DocumentWorkspaceLoadBegin:
                        msg = "Document Workspace Load Begin";
                        break;
                    case DocumentWorkspaceLoadEnd:
                        msg = "Document Workspace Load End";
                        break;
                    case DocumentWorkspaceSaveBegin:
                        msg = "Document Workspace Save Begin";
                        break;
                    case DocumentWorkspaceSaveEnd:
                        msg = "Document Workspace Save End";
                        break;

                    case DocumentRouterStarted:
                        msg = "Document Router Started";
                        break;
                    case DocumentRouterStopped:
                        msg = "Document Router Stopped";
                        break;

                    case DocumentOwnershipChanged:
                        msg = "Document Ownership Changed";
                        break;
                    case DocumentChangedOutsideEditor:
                        msg = "Document Changed by Outside Editor";
                        break;

                    case DocumentSwPlatformOpened:
                        msg = "Document sw Platform Opened";
                        break;
                    case DocumentSwPlatformChanged:
                        msg = "Document sw Platform Changed";
                        break;
                    case DocumentSwPlatformOptionChanged:
                        msg = "Document sw Platform Options Changed";
                        break;
                    case DocumentSwPlatformCompiled:
                        msg = "Document sw Platform Compiled";
                        break;

                    // This is the highest code in the class; values above 500 and all gap values
                    // fall through every case and leave msg empty.
                    case DocumentHDLWaveSignalDeleting:
                        msg = "Document HDL Wave Signal Deleting";
                        break;
                }

                // The result is never null: either a case assigned a literal or msg kept its empty
                // starting value.
                return msg;
            }
        }

        //
        // View Notification Codes
        //

        public sealed class ViewNotificationCode
        {
            /// <summary>
            /// View codes restart at 0, so they overlap the document codes numerically: 2 is
            /// DocumentDataModified here but DocumentClosing in the document class.
            /// </summary>
            public const int DocumentDataInserted = 0;
            public const int DocumentDataDeleted = 1;
            public const int DocumentDataModified = 2;
            public const int DocumentDataRefresh = 3;

            /// <summary>
            /// 4 and 5 are unused; the next run goes from 6 to 12.
            /// </summary>
            public const int ApplicationStartupComplete = 6;
            public const int ApplicationShutdownStarted = 7;
            public const int LicenseDetailsChanged = 8;
            public const int PanelsChanged = 9;
            public const int LicenseDetailsChangedRefreshDisplay = 10;
            public const int AvailableUpdatesListRetrieved = 11;

            public const int ApplicationDeactivated = 12;

            /// <summary>
            /// 13 and 14 are unused, so ToString returns an empty string for them.
            /// </summary>
            public const int ImportedPreferences = 15;

            //
            // Navigation
            //
            public const int ObjectNavigated = 150;
            /// <summary>
            /// Navigation codes start at 150 and step by 5 or 10: 150, 155, 160, then 170 to 190,
            /// then 200 and 210.
            /// </summary>
            public const int GroupNavigated = 155;
            public const int NavigationHistory = 160;

            public const int RefreshNavigationPanels = 170;
            public const int ObjectCrossprobed = 180;
            public const int GroupCrossprobed = 185;
            /// <summary>
            /// Values between these steps, such as 175, have no constant and no label.
            /// </summary>
            public const int BeginRefreshNavigationPanels = 190;

            public const int FavoriteFoldersChanged = 200;
            public const int ScopeChanged = 210;

            /// <summary>
            /// With the constructor private, only the constants and the static ToString can be
            /// used.
            /// </summary>
            private ViewNotificationCode() { }

            /// <summary>
            /// Uses the same mapping approach as the document ToString: a switch over this class's
            /// constants with an empty default. For example, ToString(155) returns "Group
            /// Navigated" and ToString(156) returns an empty string.
            /// </summary>
            public static string ToString(int argCode)
            {
                var msg = string.Empty;

                switch (argCode)
                {
                    case DocumentDataInserted:
                        msg = "Document Data Inserted";
                        break;
                    case DocumentDataDeleted:
                        msg = "Document Data Deleted";
                        break;
                    case DocumentDataModified:
                        msg = "Document Data Modified";
                        break;
                    case DocumentDataRefresh:
                        msg = "Document Data Refresh";
                        break;

                    case ApplicationStartupComplete:
                        msg = "Application Startup Complete";
                        break;
                    case ApplicationShutdownStarted:
                        msg = "Application Shutdown Started";
                        break;
                    case LicenseDetailsChanged:
                        msg = "License Details Changed";
                        break;
                    case PanelsChanged:
                        msg = "Panels Changed";
                        break;
                    case LicenseDetailsChangedRefreshDisplay:
                        msg = "License Details Changed Refresh Display";
                        break;
                    case AvailableUpdatesListRetrieved:
                        msg = "Available Updates List Retrieved";
                        break;

                    case ApplicationDeactivated:
                        msg = "Application Deactivated";
                        break;
                    case ImportedPreferences:
                        msg = "Imported Preferences";
                        break;

                    case ObjectNavigated:
                        msg = "Object Navigated";
                        break;
                    case GroupNavigated:
                        msg = "Group Navigated";
                        break;
                    case NavigationHistory:
                        msg = "Navigation History";
                        break;

                    case RefreshNavigationPanels:
                        msg = "Refresh Navigation Panels";
                        break;
                    case ObjectCrossprobed:
                        msg = "Object Crossprobed";
                        break;
                    case GroupCrossprobed:
                        msg = "Group Crossprobed";
                        break;
                    case BeginRefreshNavigationPanels:
                        msg = "Begin Refresh Navigation Panels";
                        break;

                    case FavoriteFoldersChanged:
                        msg = "Favorite Folders Changed";
                        break;
                    case ScopeChanged:
                        msg = "Scope Changed";
                        break;
                }

                // Returns the label or, for any value without a case, the empty starting value.
                return msg;
            }
        }

        /// <summary>
        /// Request codes have their own numbering from 0; 0 and 1 collide numerically with the
        /// first codes of every other category that starts at 0.
        /// </summary>
        public sealed class DocumentRequestCode
        {
            public const int DocumentCanCompile = 0;

            public const int DocumentCanClose = 1;

            private DocumentRequestCode() { }

            /// <summary>
            /// Has no mapping: every argCode, including the defined 0 and 1, yields string.Empty.
            /// </summary>
            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // DocumentsFormNotificationCode
        //

        public sealed class DocumentFormNotificationCode
        {
            /// <summary>
            /// Two codes, 0 and 1, with no text mapping.
            /// </summary>
            public const int DocumentFormActivated = 0;

            public const int DocumentFormDeActivated = 1;

            private DocumentFormNotificationCode() { }

            /// <summary>
            /// Returns string.Empty for any input.
            /// </summary>
            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // ModuleNotificationCode
        //

        public sealed class ModuleNotificationCode
        {
            /// <summary>
            /// A single code, 0.
            /// </summary>
            public const int ModuleLoaded = 0;

            private ModuleNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // SystemConstantsNotificationCode
        //

        public sealed class SystemNotificationCode
        {
            /// <summary>
            /// System codes run from 0 to 21, with no constant for 9 or 13.
            /// </summary>
            public const int LibrariesUpdated = 0;

            public const int SystemPreferencesChanged = 1;

            public const int TextEditPreferencesChanged = 2;

            public const int PCBPreferencesChanged = 3;

            public const int SchPreferencesChanged = 4;

            public const int SchPreferencesChangedWithUpdate = 5;

            public const int CamtasticPreferencesChanged = 6;

            public const int PCB3DPreferencesChanged = 7;

            public const int VersionControlPreferencesChanged = 8;

            /// <summary>
            /// 10 follows 8 directly because 9 has no constant.
            /// </summary>
            public const int SchPreferencesChangedUpdateStringsFont = 10;

            public const int CustomDynamicHelpUpdated = 11;

            public const int EmbeddedPreferencesChanged = 12;

            public const int ScriptingPreferencesChanged = 14;

            public const int FPGAPreferencesChanged = 15;

            public const int ReleaseManagementChanged = 16;

            public const int LabFeaturesChanged = 17;

            public const int VersionControlPreferencesChangedButNotYetApplied = 18;

            public const int InstallationManagerPreferencesChanged = 19;

            public const int MorfikPreferencesChanged = 20;

            public const int WebAppsPreferencesChanged = 21;

            private SystemNotificationCode() { }

            /// <summary>
            /// Like the other unmapped categories, returns string.Empty for any code, including
            /// defined ones such as 3.
            /// </summary>
            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // DXPAltiumPortalNotificationCode
        //

        public sealed class DXPAltiumPortalCode
        {
            /// <summary>
            /// Codes 0 to 6 are contiguous; after that only 10, 15 and 20 are defined.
            /// </summary>
            public const int LoggedIn = 0;

            public const int LoggedOut = 1;

            public const int FailedLogin = 2;

            public const int ResettingPassword = 3;

            public const int LoggedInInvalidSession = 4;

            public const int CacheLoaded = 5;

            public const int TemporarilyLoggedIn = 6;

            public const int ConnectWithAltiumChanged = 10;

            public const int RetrievedOperator = 15;

            public const int RetrievedOperatorAccount = 20;

            private DXPAltiumPortalCode() { }

            /// <summary>
            /// Returns string.Empty for every code.
            /// </summary>
            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // MessagesNotificationCode
        //

        public sealed class MessagesNotificationCode
        {
            /// <summary>
            /// Codes 0 to 4 are contiguous and have no text mapping.
            /// </summary>
            public const int MessagesAdd = 0;

            public const int MessagesReplaceLast = 1;

            public const int MessagesFullUpdate = 2;

            public const int MessagesClearAll = 3;

            public const int MessagesReplaceLastOfSameClass = 4;

            private MessagesNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // DragDrop code
        //

        public sealed class DragDropNotificationCode
        {
            /// <summary>
            /// The only drag-and-drop code is 1; 0 is not defined in this class.
            /// </summary>
            public const int DragDropFinished = 1;

            private DragDropNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // VCSNotificationCode
        //
        public sealed class VCSNotificationCode
        {
            /// <summary>
            /// VCS codes start at 1 and skip 4: 1, 2, 3, 5, 6.
            /// </summary>
            public const int DocumentsCommited = 1;
            public const int VCSStatusChanged = 2;
            public const int VCSRevisionsChanged = 3;
            public const int VCSLocationInRepositoryChanged = 5;
            public const int VCSFilesDeleted = 6;

            private VCSNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // NexusNotificationsCode
        //

        public sealed class NexusNotificationsCode
        {
            /// <summary>
            /// Nexus codes begin at 5 rather than 0; only 5 and 6 are defined.
            /// </summary>
            public const int NexusPortsChanged = 5;

            public const  int NexusPortChainsChanged = 6;

            private NexusNotificationsCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // SoftDesignNotificationCode
        //

        public sealed class SoftDesignNotificationCode
        {
            /// <summary>
            /// A single code, 1.
            /// </summary>
            public const int SoftDesignNanoboardsChanged = 1;

            private SoftDesignNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        //
        // EDMNotificationCode
        //

        public sealed class EDMNotificationCode
        {
            /// <summary>
            /// Two codes, 1 and 2; as in the other unmapped categories, ToString returns
            /// string.Empty for both.
            /// </summary>
            public const int EDMNotificationVaultsChanged = 1;
            public const int EDMNotificationReleaseCommitted = 2;

            private EDMNotificationCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }

        // Event Navigated Codes
        public sealed class EventNavigatedCode
        {
            /// <summary>
            /// A single code, 0, and its ToString returns string.Empty.
            /// </summary>
            public const int Navigated = 0;

            private EventNavigatedCode() { }

            public static string ToString(int argCode)
            {
                return string.Empty;
            }
        }
    }
}
