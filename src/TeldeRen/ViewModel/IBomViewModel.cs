/*
 * Builds a single interactive HTML bill of materials for the PCB board open in the host editor,
 * and holds the options that shape it. Bound properties carry the user's choices, and colours,
 * custom-colour flags and company name are written back to the server options under "TeldeRen" as
 * they change. PopulateParameters fills the parameter lists from the board's components.
 * Command_GenerateIBom then snapshots the checked parameters and expands an HTML template found
 * beside the assembly. Marker lines in the template are replaced by script and style files, a
 * generated CSS block, a config JSON and the board data from Create_JSON_Pcbdata. That method
 * walks the board into the shared pcbdata object, converting coordinates to millimetres with Y
 * negated, and embeds it as LZ-string compressed Base64 JSON.
 */
using TeldeRen.Helpers;
using TeldeRen.InteractiveBom;
using DXP;
using EDP;
using log4net;
using Newtonsoft.Json;
using PCB;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace TeldeRen.ViewModel
{
	public partial class IBomViewModel : ViewModelBase
	{
		/// <summary>
		/// JSON writer that prints every double with exactly two decimals in invariant culture,
		/// which keeps the board data short. For example 12.3456 is written as 12.35, 0.5 as 0.50
		/// and 0.001 as 0.00, so anything below 0.005 mm collapses to zero.
		/// </summary>
		class JsonTextWriterOptimized : JsonTextWriter
		{
			public JsonTextWriterOptimized(TextWriter textWriter) : base(textWriter) { }
			public override void WriteValue(double value)
			{
				var text = value.ToString("0.00", CultureInfo.InvariantCulture);
				WriteRawValue(text);
			}
		}
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Every parameter name found on the board's components plus the built-in bracketed names,
		/// sorted and refilled by PopulateParameters, offered as the choices for Selectedvalue.
		/// </summary>
		public ObservableCollection<string> ComponentParameters { get; set; } = new ObservableCollection<string>();
		/// <summary>
		/// One entry per parameter except "Value". Checked makes the parameter a BOM column, and
		/// Checked with Visible false makes it a hidden column; Command_GenerateIBom reads both
		/// flags when it runs.
		/// </summary>
		public BindingList<CheckboxData> ParameterCheckboxes { get; set; } = new BindingList<CheckboxData>();
		/// <summary>
		/// Options writer created by the PanelViewModel constructor. The setters of Company, the
		/// colours and the custom flags write through it at once, so they need an instance built by
		/// that constructor.
		/// </summary>
		private IOptionsWriter writer;
		/// <summary>
		/// Board last fetched by UpdateTitle, Create_JSON_Pcbdata or PopulateParameters; the Add*
		/// helpers all read from whichever board was fetched last.
		/// </summary>
		private IPCB_Board _pcbBoard;

		/// <summary>
		/// Board data rebuilt by every Create_JSON_Pcbdata call; the Add* methods append into it
		/// and the whole object is serialized at the end.
		/// </summary>
		private InteractiveBom.Data pcbdata;

		#region Options Properties
		private bool _showValue = true;
		private bool _showFootprint;
		private bool _darkMode;
		private bool _fabLayer;
		private bool _nets = true;
		private bool _highlightFirstPin;
		/// <summary>
		/// Passed unchanged to config.layer_view.
		/// </summary>
		private string _layerView = "FB";
		/// <summary>
		/// When true, User.js is placed at the ///USERJS marker; when false that line is blanked.
		/// </summary>
		private bool _selectbyclick = true;
		private bool _ibomexpanded;
		private string _title = "";
		private string _company = "MyCompany";
		private string _revision = "Rev: v1";
		private bool _groupdes;
		#endregion

		#region Parameters
		/// <summary>
		/// Name of the parameter whose value counts as the component value in BOM grouping;
		/// PopulateParameters sets it to "Value" or "[Comment]".
		/// </summary>
		private string _selectedvalue;
		/// <summary>
		/// Checked parameters captured at generation time. The SortedSet orders them by the default
		/// string comparer, and that order is used for config.fields, config.extra_fields and each
		/// component's extra values, so the positions line up.
		/// </summary>
		private SortedSet<string> _selectedparams;
		/// <summary>
		/// Parameters that are checked but not visible; always a subset of _selectedparams.
		/// </summary>
		private SortedSet<string> _hidencolumns;
		/// <summary>
		/// File name of the board whose parameters are loaded; PopulateParameters skips the rescan
		/// while the same board file stays current.
		/// </summary>
		private string _currentboardfilename;
		private bool _paramsSelectAll;

		#endregion

		/// <summary>
		/// Replica of the board outline. Its bounding box fills the _br fields and its segments
		/// become the board edges.
		/// </summary>
		IPCB_BoardOutline _pcbBoardOutline;

		/// <summary>
		/// Bounding box of the outline in internal coordinate units. AddBoardOutline uses it for
		/// the edge bbox and edge width, and GetCoordY measures from _brY2.
		/// </summary>
		private int _brX1, _brY1, _brX2, _brY2;

		#region Bom Properties
		/// <summary>
		/// Only _showtexts starts true here; in a multiple declaration the initialiser binds to the
		/// last name alone, so every custom colour flag starts false.
		/// </summary>
		private bool _customfabrication, _customsilkscreen, _customnet, _customhighlight, _custompadhighlight, _custompinhighlight, _showtexts = true;

		/// <summary>
		/// Default colours. The same literals are the fallbacks in the PanelViewModel constructor
		/// and the values restored by Command_BomDefault.
		/// </summary>
		private Color _fabcolor = (Color)ColorConverter.ConvertFromString("#BF5BBF");
		private Color _siklscreencolor = (Color)ColorConverter.ConvertFromString("#aa4");
		private Color _netcolor = (Color)ColorConverter.ConvertFromString("#def5f1");
		private Color _hightlightcolor = (Color)ColorConverter.ConvertFromString("#00ff00");
		private Color _padhightlightcolor = (Color)ColorConverter.ConvertFromString("#00ff00");
		private Color _pinhightlightcolor = (Color)ColorConverter.ConvertFromString("#ffb629");

		/// <summary>
		/// Leaves Parent and writer unset, so setters that persist through writer can't be used on
		/// an instance built this way.
		/// </summary>
		public IBomViewModel() { }

		#endregion

		#region General properties

		public string Title
		{
			get => _title;
			set
			{
				_title = value;
				RaisePropertyChanged("Title");
			}
		}
		/// <summary>
		/// Saved to the options store on every set and read back by the PanelViewModel constructor.
		/// </summary>
		public string Company
		{
			get => _company;
			set
			{
				_company = value;
				writer.WriteString("TeldeRen", "company", _company);
				RaisePropertyChanged("Company");
			}
		}
		/// <summary>
		/// Not persisted; only copied into the board data metadata.
		/// </summary>
		public string Revision
		{
			get => _revision;
			set
			{
				_revision = value;
				RaisePropertyChanged("Revision");
			}
		}

		public bool ShowValue
		{
			get => _showValue;
			set
			{
				_showValue = value;
				RaisePropertyChanged("ShowValue");
			}
		}
		public PanelViewModel Parent { get; set; }

		public bool IBomExpanded
		{
			get => _ibomexpanded;
			set
			{
				_ibomexpanded = value;
				RaisePropertyChanged("IBomExpanded");
			}
		}


		public bool ShowFootprint
		{
			get => _showFootprint;
			set
			{
				_showFootprint = value;
				RaisePropertyChanged("ShowFootprint");
			}
		}
		public bool DarkMode
		{
			get => _darkMode;
			set
			{
				_darkMode = value;
				RaisePropertyChanged("DarkMode");
			}
		}
		public bool HighlightFirstPin
		{
			get => _highlightFirstPin;
			set
			{
				_highlightFirstPin = value;
				RaisePropertyChanged("HighlightFirstPin");
			}
		}

		public bool FabLayer
		{
			get => _fabLayer;
			set
			{
				_fabLayer = value;
				RaisePropertyChanged("FabLayer");
			}
		}
		public bool Nets
		{
			get => _nets;
			set
			{
				_nets = value;
				RaisePropertyChanged("Nets");
			}
		}
		/// <summary>
		/// Handed unchanged to config.layer_view, default "FB".
		/// </summary>
		public string LayerView
		{
			get => _layerView;
			set
			{
				_layerView = value;
				RaisePropertyChanged("LayerView");
			}
		}
		public bool SelectByClick
		{
			get => _selectbyclick;
			set
			{
				_selectbyclick = value;
				RaisePropertyChanged("SelectByClick");
			}
		}
		/// <summary>
		/// Gates the text branch of AddFabrication; when false, text primitives match no branch and
		/// add nothing.
		/// </summary>
		public bool ShowTexts
		{
			get => _showtexts;
			set
			{
				_showtexts = value;
				RaisePropertyChanged("ShowTexts");
			}
		}
		public bool GroupDes
		{
			get => _groupdes;
			set
			{
				_groupdes = value;
				RaisePropertyChanged("GroupDes");
			}
		}

		#endregion


		/// <summary>
		/// Sets Title to the board file name without extension. When the focused project has a
		/// current variant, a dash and the variant description are appended after removing
		/// characters that are invalid in file names or paths. For example "Main.PcbDoc" with
		/// variant "A/B" gives "Main-AB". With no board open, Title is left as it was.
		/// </summary>
		internal void UpdateTitle()
		{
			_pcbBoard = IPCB_ServerInterfaceHelper.GetCurrentPCBBoard(DXPHelper.PcbServer);
			if (_pcbBoard != null)
			{
				string variant = "";
				IDXPProject proj = DXPHelper.GetFocusedProject();
				if (proj != null)
				{
					IProjectVariant projvar = IProjectHelper.DM_CurrentProjectVariant(proj as IProject);
					if (projvar != null)
					{
						variant = projvar.DM_Description();
						// Union of invalid file-name and path characters; each is removed one by
						// one from the description.
						string invalid = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
						foreach (char c in invalid)
						{
							variant = variant.Replace(c.ToString(), "");
						}
						// The dash is added even if the cleaned description is empty, giving for
						// example "Main-".
						variant = "-" + variant;
					}
				}
				Title = Path.GetFileNameWithoutExtension(_pcbBoard.GetState_FileName()) + variant;
			}
		}

		public string Selectedvalue
		{
			get => _selectedvalue;
			set
			{
				_selectedvalue = value;
				RaisePropertyChanged("Selectedvalue");
			}
		}

		/// <summary>
		/// Setting this checks or unchecks every parameter checkbox. Unchecking also clears
		/// Visible, so a parameter checked again afterwards stays a hidden column until it is made
		/// visible. Checking leaves Visible as it was.
		/// </summary>
		public bool ParamsSelectAll
		{
			get => _paramsSelectAll;
			set
			{
				_paramsSelectAll = value;
				foreach (var p in ParameterCheckboxes)
				{
					p.Checked = value;
					if (!value)
					{
						p.Visible = false;
					}
				}
				RaisePropertyChanged("ParamsSelectAll");
			}
		}

		public bool CustomFabrication
		{
			get => _customfabrication;
			set
			{
				_customfabrication = value;
				writer.WriteBoolean("TeldeRen", "customfabrication", _customfabrication);
				RaisePropertyChanged("CustomFabrication");
			}
		}

		#region Init
		/// <summary>
		/// Creates the options writer first, then loads the persisted colours, custom flags and
		/// company. Any exception, such as a stored colour string ColorConverter can't parse, stops
		/// the remaining reads, so later fields keep their initialisers, and it is only logged.
		/// </summary>
		public IBomViewModel(PanelViewModel panelViewModel)
		{
			Parent = panelViewModel;
			try
			{
				writer = DXP.Utils.ServerOptionsWriter("TeldeRen");
				IOptionsReader reader = DXP.Utils.ServerOptionsReader("TeldeRen");
				// ColorToHtml stores colours as #RRGGBB, so a saved colour always reloads opaque.
				_fabcolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "fabcolor", "#BF5BBF"));
				_siklscreencolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "siklscreencolor", "#aa4"));
				_netcolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "netcolor", "#def5f1"));
				_hightlightcolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "hightlightcolor", "#00ff00"));
				_padhightlightcolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "padhightlightcolor", "#00ff00"));
				_pinhightlightcolor = (Color)ColorConverter.ConvertFromString(reader.ReadString("TeldeRen", "pinhightlightcolor", "#ffb629"));
				_customfabrication = reader.ReadBoolean("TeldeRen", "customfabrication", false);
				_customsilkscreen = reader.ReadBoolean("TeldeRen", "customsilkscreen", false);
				_customhighlight = reader.ReadBoolean("TeldeRen", "customhighlight", false);
				_customnet = reader.ReadBoolean("TeldeRen", "customnet", false);
				_custompadhighlight = reader.ReadBoolean("TeldeRen", "custompadhighlight", false);
				_custompinhighlight = reader.ReadBoolean("TeldeRen", "custompinhighlight", false);
				_company = reader.ReadString("TeldeRen", "company", "MyCompany");
			}
			catch (Exception)
			{
				Log.Error("Fail parsing color");
			}
		}

		#endregion

		/// <summary>
		/// Persisted as #RRGGBB on every set, so any alpha chosen in the UI is not kept across
		/// sessions.
		/// </summary>
		public Color FabricationColor
		{
			get => _fabcolor;
			set
			{
				_fabcolor = value;
				writer.WriteString("TeldeRen", "fabcolor", ColorToHtml(_fabcolor));
				RaisePropertyChanged("FabricationColor");
			}
		}
		public bool CustomSilkscreen
		{
			get => _customsilkscreen;
			set
			{
				_customsilkscreen = value;
				writer.WriteBoolean("TeldeRen", "customsilkscreen", _customsilkscreen);
				RaisePropertyChanged("CustomSilkscreen");
			}
		}
		public Color SilkscreenColor
		{
			get => _siklscreencolor;
			set
			{
				_siklscreencolor = value;
				writer.WriteString("TeldeRen", "siklscreencolor", ColorToHtml(_siklscreencolor));
				RaisePropertyChanged("SilkscreenColor");
			}
		}
		public bool CustomNet
		{
			get => _customnet;
			set
			{
				_customnet = value;
				writer.WriteBoolean("TeldeRen", "customnet", _customnet);
				RaisePropertyChanged("CustomNet");
			}
		}
		public Color NetColor
		{
			get => _netcolor;
			set
			{
				_netcolor = value;
				writer.WriteString("TeldeRen", "netcolor", ColorToHtml(_netcolor));
				RaisePropertyChanged("NetColor");
			}
		}
		public bool CustomHighlight
		{
			get => _customhighlight;
			set
			{
				_customhighlight = value;
				writer.WriteBoolean("TeldeRen", "customhighlight", _customhighlight);
				RaisePropertyChanged("CustomHighlight");
			}
		}

		public Color HightlightColor
		{
			get => _hightlightcolor;
			set
			{
				_hightlightcolor = value;
				writer.WriteString("TeldeRen", "hightlightcolor", ColorToHtml(_hightlightcolor));
				RaisePropertyChanged("HightlightColor");
			}
		}
		public bool CustompadHighlight
		{
			get => _custompadhighlight;
			set
			{
				_custompadhighlight = value;
				writer.WriteBoolean("TeldeRen", "custompadhighlight", _custompadhighlight);
				RaisePropertyChanged("CustompadHighlight");
			}
		}

		public Color PadHightlightColor
		{
			get => _padhightlightcolor;
			set
			{
				_padhightlightcolor = value;
				writer.WriteString("TeldeRen", "padhightlightcolor", ColorToHtml(_padhightlightcolor));
				RaisePropertyChanged("PadHightlightColor");
			}
		}
		public bool CustompinHighlight
		{
			get => _custompinhighlight;
			set
			{
				_custompinhighlight = value;
				writer.WriteBoolean("TeldeRen", "custompinhighlight", _custompinhighlight);
				RaisePropertyChanged("CustompinHighlight");
			}
		}
		public Color PinHightlightColor
		{
			get => _pinhightlightcolor;
			set
			{
				_pinhightlightcolor = value;
				writer.WriteString("TeldeRen", "pinhightlightcolor", ColorToHtml(_pinhightlightcolor));
				RaisePropertyChanged("PinHightlightColor");
			}
		}

		#region Command
		/// <summary>
		/// Needs a current board, or it returns without output. It snapshots the checked
		/// parameters, expands the template line by line, writes the result beside the board file
		/// and opens it.
		/// </summary>
		internal void Command_GenerateIBom()
		{
			IPCB_Board currentPCBBoard = IPCB_ServerInterfaceHelper.GetCurrentPCBBoard(DXPHelper.PcbServer);
			if (currentPCBBoard == null)
			{
				return;
			}

			// New sets on every run. Create_JSON_ConfigData and AddComponentsOutline read them, so
			// they have to be filled before the template loop reaches ///PCBDATA or ///CONFIG.
			_selectedparams = new SortedSet<string>();
			_hidencolumns = new SortedSet<string>();
			foreach (var p in ParameterCheckboxes)
			{
				if (p.Checked)
				{
					_selectedparams.Add(p.Parameter);
				}
				if (p.Checked && !p.Visible)
				{
					_hidencolumns.Add(p.Parameter);
				}
			}
			StringBuilder sb = new StringBuilder();
			// Template and script files are taken from the Web folder next to the executing
			// assembly; File.ReadAllLines and ReadAllText throw if one is missing, and nothing
			// here catches it.
			string dllpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			string htmlpath = Path.Combine(dllpath, "Web", "ibom.html");
			string userpath = Path.Combine(dllpath, "Web", "User.js");
			string csspath = Path.Combine(dllpath, "Web", "ibom.css");
			string jspath = Path.Combine(dllpath, "Web", "ibom.js");
			string lzpath = Path.Combine(dllpath, "Web", "lz-string.js");
			string pep = Path.Combine(dllpath, "Web", "pep.js");
			string splitpath = Path.Combine(dllpath, "Web", "split.js");
			string tableutilpath = Path.Combine(dllpath, "Web", "table-util.js");
			string utilpath = Path.Combine(dllpath, "Web", "util.js");
			string renderpath = Path.Combine(dllpath, "Web", "render.js");
			// A line whose text starts with a marker is replaced as a whole. The marker tests run
			// one after another on the current text, so replaced content is tested against later
			// markers too.
			string[] sText = File.ReadAllLines(htmlpath);
			for (var i = 0; i < sText.Length; i++)
			{
				if (sText[i].StartsWith("///RENDERJS"))
				{
					sText[i] = File.ReadAllText(renderpath);
				}
				if (sText[i].StartsWith("///UTILJS"))
				{
					sText[i] = File.ReadAllText(utilpath);
				}
				if (sText[i].StartsWith("///SPLITJS"))
				{
					sText[i] = File.ReadAllText(splitpath);
				}
				if (sText[i].StartsWith("///TABLEUTILJS"))
				{
					sText[i] = File.ReadAllText(tableutilpath);
				}
				// This is where the whole board walk runs; if it fails, the empty string it
				// returns leaves a blank line.
				if (sText[i].StartsWith("///PCBDATA"))
				{
					sText[i] = Create_JSON_Pcbdata();
				}
				// Header and footer markers become a single space, so the template gets nothing
				// there.
				if (sText[i].StartsWith("///USERHEADER") ||
					sText[i].StartsWith("///USERFOOTER"))
				{
					sText[i] = " ";
				}
				if (sText[i].StartsWith("///USERCSS"))
				{
					sText[i] = Create_UserCSS();
				}
				if (sText[i].StartsWith("///CONFIG"))
				{
					sText[i] = Create_JSON_ConfigData();
				}
				if (sText[i].StartsWith("///USERJS"))
				{
					if (_selectbyclick)
					{
						string user = File.ReadAllText(userpath);
						sText[i] = user;
					}
					else
					{
						sText[i] = " ";
					}
				}
				if (sText[i].StartsWith("///CSS"))
				{
					sText[i] = File.ReadAllText(csspath);
				}
				if (sText[i].StartsWith("///LZ-STRING"))
				{
					sText[i] = File.ReadAllText(lzpath);
				}
				if (sText[i].StartsWith("///POINTER_EVENTS_POLYFILL"))
				{
					sText[i] = File.ReadAllText(pep);
				}
				if (sText[i].StartsWith("///POINTER_EVENTS_POLYFILL"))
				{
					sText[i] = File.ReadAllText(pep);
				}
				if (sText[i].StartsWith("///IBOMJS"))
				{
					sText[i] = File.ReadAllText(jspath);
				}
				if (sText[i].StartsWith("///IBOMJS"))
				{
					sText[i] = File.ReadAllText(jspath);
				}
				sb.AppendLine(sText[i]);
			}

			// Output name is Title. If Title is empty, the same board-name-plus-variant rule as
			// UpdateTitle is used, and the result goes through Fileutils.TrimFilepath.
			string fn = Title;
			if (string.IsNullOrEmpty(fn))
			{
				if (currentPCBBoard != null)
				{
					string variant = "";
					IDXPProject proj = DXPHelper.GetFocusedProject();
					if (proj != null)
					{
						IProjectVariant projvar = IProjectHelper.DM_CurrentProjectVariant(proj as IProject);
						if (projvar != null)
						{
							variant = projvar.DM_Description();
							string invalid = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
							foreach (char c in invalid)
							{
								variant = variant.Replace(c.ToString(), "");
							}
							variant = "-" + variant;
						}
					}
					fn = Path.GetFileNameWithoutExtension(_pcbBoard.GetState_FileName()) + variant;
				}
				else
				{
					fn = "InteractiveHTML";
				}
			}

			fn = Fileutils.TrimFilepath(fn);

			// The HTML is written into the board file's folder as "<name>.html" in UTF-8,
			// replacing any file of that name.
			string outfilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(currentPCBBoard.GetState_FileName()), fn + ".html");
			File.WriteAllText(outfilename, sb.ToString(), Encoding.UTF8);
			// Starting a file path opens it with the application the shell associates with .html
			// files.
			Process.Start(outfilename);
		}

		#endregion

		#region GenerateBOM

		/// <summary>
		/// Formats as #RRGGBB in upper-case hex and drops alpha; for example R=191, G=91, B=191
		/// gives "#BF5BBF".
		/// </summary>
		private string ColorToHtml(Color color)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}

		/// <summary>
		/// Writes CSS custom properties into :root for each enabled custom colour. A second block
		/// on .dark.topmostdiv repeats only the net and pin-1 colours so they also hold in dark
		/// mode. With every flag off the result is two empty rule blocks.
		/// </summary>
		private string Create_UserCSS()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(":root {");
			if (CustomSilkscreen)
			{
				string slk = ColorToHtml(SilkscreenColor);
				sb.AppendLine("--silkscreen-edge-color: " + slk + ";");
				sb.AppendLine("--silkscreen-polygon-color: " + slk + ";");
				sb.AppendLine("--silkscreen-text-color: " + slk + ";");
			}

			if (CustomNet)
			{
				string net = ColorToHtml(NetColor);
				sb.AppendLine("--track-color: " + net + ";");
				sb.AppendLine("--zone-color: " + net + ";");
			}

			if (CustomFabrication)
			{
				string fab = ColorToHtml(FabricationColor);
				sb.AppendLine("--fabrication-edge-color: " + fab + ";");
				sb.AppendLine("--fabrication-polygon-color: " + fab + ";");
				sb.AppendLine("--fabrication-text-color: " + fab + ";");
			}

			if (CustomHighlight)
			{
				string hs = ColorToHtml(HightlightColor);
				sb.AppendLine("--track-color-highlight: " + hs + ";");
				sb.AppendLine("--zone-color-highlight: " + hs + ";");
			}
			if (CustompadHighlight)
			{
				string hs = ColorToHtml(PadHightlightColor);
				sb.AppendLine("--pad-color-highlight-both: " + hs + ";");
				sb.AppendLine("--pad-color-highlight: " + hs + ";");
			}

			if (CustompinHighlight)
			{
				string pin1 = ColorToHtml(PinHightlightColor);
				sb.AppendLine("--pin1-outline-color-highlight: " + pin1 + ";");
				sb.AppendLine("--pin1-outline-color-highlight-both: " + pin1 + ";");
				sb.AppendLine("--pin1-outline-color: " + pin1 + ";");
			}
			sb.AppendLine("}");

			// Silkscreen, fabrication, track highlight and pad highlight colours are not repeated
			// here; only net and pin-1 colours are.
			sb.AppendLine(".dark.topmostdiv {");
			if (CustomNet)
			{
				string net = ColorToHtml(NetColor);
				sb.AppendLine("--track-color: " + net + ";");
				sb.AppendLine("--zone-color: " + net + ";");
			}

			if (CustompinHighlight)
			{
				string pin1 = ColorToHtml(PinHightlightColor);
				sb.AppendLine("--pin1-outline-color-highlight: " + pin1 + ";");
				sb.AppendLine("--pin1-outline-color-highlight-both: " + pin1 + ";");
			}
			sb.AppendLine("}");

			return sb.ToString();
		}
		/// <summary>
		/// Converts internal coordinate units to millimetres with EDP.Utils.CoordToMMs. Callers
		/// negate Y results themselves, which flips the board's Y axis for the output.
		/// </summary>
		private double GetCoord(int c)
		{
			return EDP.Utils.CoordToMMs(c);
		}

		/// <summary>
		/// Measures Y down from the top of the outline box: with _brY2 = 1000 units and c = 400 it
		/// converts 600 units.
		/// </summary>
		private double GetCoordY(int c)
		{
			return EDP.Utils.CoordToMMs(_brY2 - c);
		}

		/// <summary>
		/// Mirrors an angle to match the flipped Y axis, truncating the fraction first. For example
		/// 90.7 gives 270, and 0 gives 360 rather than 0.
		/// </summary>
		private int Reverseangle(double angle)
		{
			return 360 - (int)angle;
		}
		/// <summary>
		/// Column order is References, then Value and Footprint if enabled, then the selected
		/// parameters in sorted order, then Qty. The result is a script statement "var config =
		/// {...};". An exception is shown in a message box and yields an empty string.
		/// </summary>
		private string Create_JSON_ConfigData()
		{
			try
			{
				InteractiveBom.Config config = new InteractiveBom.Config();
				// Cleared first so only the columns added below appear.
				config.fields.Clear();
				config.fields.Add("References");
				if (_showValue)
				{
					config.fields.Add("Value");
				}
				if (_showFootprint)
				{
					config.fields.Add("Footprint");
				}
				config.fields.AddRange(_selectedparams);
				config.fields.Add("Qty");
				config.dark_mode = _darkMode;
				config.show_fabrication = _fabLayer;
				config.extra_fields.AddRange(_selectedparams);
				config.layer_view = _layerView;
				config.highlight_pin1 = _highlightFirstPin;
				config.hiddenColumns.AddRange(_hidencolumns);
				config.groupdes = _groupdes;
				var json = JsonConvert.SerializeObject(config);
				return "var config = " + json + ";";
			}
			catch (Exception e)
			{
				System.Windows.MessageBox.Show(e.ToString());
			}
			return "";
		}
		/// <summary>
		/// Returns an empty string unless the focused document is of kind "PCB" and a current board
		/// exists. The outline replica and its bounding box are taken before any Add* call, because
		/// AddBoardOutline depends on them. Tracks, nets, zones, copper text and vias are added
		/// only when Nets is on.
		/// </summary>
		private string Create_JSON_Pcbdata()
		{
			try
			{
				Log.Debug("Start generate PCBData");
				IDXPDocument doc = IDXPWorkSpaceHelper.DM_FocusedDocument(DXP.GlobalVars.DXPWorkSpace);

				if ((doc?.DM_DocumentKind() ?? "") != "PCB")
				{
					return "";
				}
				_pcbBoard = IPCB_ServerInterfaceHelper.GetCurrentPCBBoard(DXPHelper.PcbServer);
				if (_pcbBoard == null)
				{
					return "";
				}
				// Works on a replica of the outline; its bounding rectangle and segments are read
				// from the copy.
				_pcbBoardOutline = IPCB_PrimitiveHelper.Replicate(_pcbBoard.GetState_BoardOutline()) as IPCB_BoardOutline;

				pcbdata = new InteractiveBom.Data();

				ICoordRect rect = IPCB_PrimitiveHelper.BoundingRectangle(_pcbBoardOutline);
				_brX1 = rect.GetX1();
				_brY1 = rect.GetY1();
				_brX2 = rect.GetX2();
				_brY2 = rect.GetY2();
				pcbdata.Metadata.Company = _company;
				pcbdata.Metadata.Title = _title;
				// Formatted with the current culture's default date and time pattern.
				pcbdata.Metadata.Date = DateTime.Now.ToString();
				pcbdata.Metadata.Revision = _revision;

				Log.Debug("Start generate PCBData");
				// Reports progress in the host's progress bar; it is closed by PercentFinish after
				// compression.
				DXP.Utils.PercentInit("Generate PcbData", 6);
				AddBoardOutline();
				Log.Debug("Start generate TopOverlay");

				AddOverlay(TV6_Layer.eTopOverlay);
				Log.Debug("Start generate BottomOverlay");

				AddOverlay(TV6_Layer.eBottomOverlay);
				Log.Debug("Start generate FabLayer");
				DXP.Utils.PercentUpdate();
				AddFabLayer();
				
				Log.Debug("Start generate ComponentsOutline");
				AddComponentsOutline();
				DXP.Utils.PercentUpdate();
				// With Nets off, the data has no tracks, zones, copper text, vias or net list, and
				// AddPad also leaves out vias.
				if (_nets)
				{
					Log.Debug("Start generate track TopLayer");
					AddTracks(TV6_Layer.eTopLayer);
					Log.Debug("Start generate track BottomLayer");
					AddTracks(TV6_Layer.eBottomLayer);
					Log.Debug("Start generate nets");
					AddNets();
					Log.Debug("Start generate zone TopLayer");
					AddZones(TV6_Layer.eTopLayer);
					Log.Debug("Start generate zone BottomLayer");
					AddZones(TV6_Layer.eBottomLayer);
					Log.Debug("Start generate Text zone TopLayer");
					AddTextZones(TV6_Layer.eTopLayer);
					Log.Debug("Start generate Text zone BottomLayer");
					AddTextZones(TV6_Layer.eBottomLayer);

					Log.Debug("Start generate vias");
					AddVias();
				}
				DXP.Utils.PercentUpdate();
				AddText("Привет!");

				Log.Debug("Start serialize json");
				DXP.Utils.PercentUpdate();
				JsonSerializer serializer = Newtonsoft.Json.JsonSerializer.Create(Converter.Settings);

				// set initial buffer size of 256 characters
				StringBuilder sb = new StringBuilder(256);
				string outdata = "";
				// The JSON writer is disposed before sw.ToString(), so all of it has been flushed
				// into sb; a closed StringWriter still returns its text.
				using (var sw = new StringWriter(sb, CultureInfo.InvariantCulture))
				{
					using (var writer = new JsonTextWriterOptimized(sw))
					{
						writer.Formatting = Formatting.None;
						serializer.Serialize(writer, pcbdata);
					}

					// The compact JSON is LZ-string compressed to Base64 before being embedded.
					outdata = LZStringCSharp.LZString.CompressToBase64(sw.ToString());
				}
				Log.Debug("Start compress json");
				DXP.Utils.PercentUpdate();

				Log.Debug("End compress json");
				DXP.Utils.PercentFinish();
				// Base64 text has no quotes or backslashes, so it sits inside the single-quoted
				// literal without escaping; the page decompresses and parses it when it loads.
				return @"var pcbdata = JSON.parse(LZString.decompressFromBase64('" + outdata + "'));";
			}
			catch (Exception e)
			{
				System.Windows.MessageBox.Show(e.ToString());
			}

			return "";
		}

		private void AddText(string text)
		{
		}
		private void AddCharToJson(char ch)
		{
			if (pcbdata.FontData == null)
			{
				pcbdata.FontData = new Dictionary<string, FontDatum>();
			}
			if (pcbdata.FontData.ContainsKey(ch.ToString()))
			{
				return;
			}

			var key = ch - 32;
			if (key >= FontData.newstroke_font.Length)
			{
				key = 31;
			}
			if (key < 0)
			{
				return;
			}
			var stroke = FontData.newstroke_font[key];
			double xAdvance = 0;
			double y = 0;
			List<List<List<double>>> l = new List<List<List<double>>>();
			List<List<double>> path = new List<List<double>>();
			for (int i = 0; i < stroke.Length - 1; i += 2)
			{
				var ch1 = stroke[i];
				var ch2 = stroke[i + 1];
				if (i < 2)
				{
					xAdvance = (ch1 - 'R') * 0.047619047619047616;
					y = (ch2 - ch1) * 0.047619047619047616;  // glyph max y (used for caps height)
				}
				else if (ch1 == ' ' && ch2 == 'R')
				{
					// stroke switch
					List<List<double>> cp = new List<List<double>>();
					foreach (List<double> p in path)
					{
						cp.Add(new List<double> { p[0], p[1] });
					}
					l.Add(cp);
					path.Clear();
				}
				else
				{
					double px = (ch1 - 'R') * 0.047619047619047616 - xAdvance;
					double py = (ch2 - 'R' + -10d) * 0.047619047619047616;
					path.Add(new List<double> { px, py });
				}
			}
			if (path.Count > 0)
			{
				l.Add(path);
			}
			pcbdata.FontData.Add(ch.ToString(), new FontDatum { L = l, W = y });
		}
		/// <summary>
		/// Adds "No Net" once if at least one pad or via has no net; the break stops the scan at
		/// the first such object. It then adds every net object's name in iterator order.
		/// </summary>
		private void AddNets()
		{
			if (pcbdata.Nets == null)
			{
				pcbdata.Nets = new List<string>();
			}
			IPCB_BoardIterator iter =
				_pcbBoard.BoardIterator_Create();
			iter.AddFilter_ObjectSet(
				new TObjectSet(TObjectId.ePadObject, TObjectId.eViaObject));
			iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
			iter.AddFilter_Method(TIterationMethod.eProcessAll);
			IPCB_Primitive Prim = iter.FirstPCBObject();
			while (Prim != null)
			{
				if (Prim.GetState_Net() == null)
				{
					pcbdata.Nets.Add("No Net");
					break;
				}
				Prim = iter.NextPCBObject();
			}
			// Each iterator is destroyed before the next one is created on the same board.
			_pcbBoard.BoardIterator_Destroy(ref iter);

			//add nets
			iter = _pcbBoard.BoardIterator_Create();
			iter.AddFilter_ObjectSet(
				new TObjectSet(TObjectId.eNetObject));
			iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
			iter.AddFilter_Method(TIterationMethod.eProcessAll);
			Prim = iter.FirstPCBObject();
			while (Prim != null)
			{
				IPCB_Net n = Prim as IPCB_Net;
				if (n != null)
				{
					string name = n.GetState_Name();
					pcbdata.Nets.Add(name);
				}
				Prim = iter.NextPCBObject();
			}
			_pcbBoard.BoardIterator_Destroy(ref iter);
		}
		/// <summary>
		/// Tracks and arcs on one copper layer, skipping keepouts. The top layer goes to the F
		/// lists and any other layer to the B lists.
		/// </summary>
		private void AddTracks(TV6_Layer lay)
		{
			TV6_LayerSet layerSet = new TV6_LayerSet(lay);
			TObjectSet objectSet = new TObjectSet(TObjectId.eTrackObject, TObjectId.eArcObject);
			var v = PcbHelper.GetBoardPrimitives(_pcbBoard, layerSet, objectSet);
			foreach (var p in v)
			{
				if (p.GetState_IsKeepout())
				{
					continue;
				}
				AddFabrication(p, null, pcbdata.Tracks, null, lay == TV6_Layer.eTopLayer);
			}
		}
		/// <summary>
		/// Collects vias on all layers; the via branch of AddFabrication ignores the side flag and
		/// adds each through via to both sides.
		/// </summary>
		private void AddVias()
		{
			TObjectSet objectSet = new TObjectSet(TObjectId.eViaObject);
			var v = PcbHelper.GetBoardPrimitives(_pcbBoard, null, objectSet);
			foreach (var p in v)
			{
				AddFabrication(p, null, pcbdata.Tracks, null, true);
			}
		}
		/// <summary>
		/// Text on one copper layer. Stroke-font text becomes track segments and TrueType text
		/// becomes zone polygons, both net "No Net".
		/// </summary>
		private void AddTextZones(TV6_Layer lay)
		{
			TV6_LayerSet layerSet = new TV6_LayerSet(lay);
			TObjectSet objectSet = new TObjectSet(TObjectId.eTextObject);
			var v = PcbHelper.GetBoardPrimitives(_pcbBoard, layerSet, objectSet);
			foreach (var p in v)
			{
				if (p.GetState_IsKeepout())
				{
					continue;
				}
				AddFabrication(p, null, pcbdata.Tracks, pcbdata.Zones, lay == TV6_Layer.eTopLayer);
			}
		}
		/// <summary>
		/// Converts one board primitive by object kind. Null targets are skipped through ?., so
		/// callers choose which of fabrication, tracks and zones receive it. layerside true means
		/// the F lists. Kinds with no branch, and text while ShowTexts is off, add nothing.
		/// </summary>
		private void AddFabrication(IPCB_Primitive pcbPrimitive, Fabrication fabrication, Tracks tracks, Zones zones, bool layerside, bool isvalue = false)
		{
			TObjectId obj_id = pcbPrimitive.GetState_ObjectID();
			IPCB_ContourMaker contour_maker = DXPHelper.PcbServer.PCBContourMaker();
			if (obj_id == TObjectId.eTrackObject)
			{
				IPCB_Track t = pcbPrimitive as IPCB_Track;
				// A track becomes a segment between its end points, with width in mm and its net
				// name or "No Net".
				Primitive p = new Primitive
				{
					Start = new List<double> { GetCoord(t.GetState_X1()), -GetCoord(t.GetState_Y1()) },
					End = new List<double> { GetCoord(t.GetState_X2()), -GetCoord(t.GetState_Y2()) },
					Type = BType.Segment,
					Width = GetCoord(t.GetState_Width())
				};
				if (t.GetState_InNet())
				{
					p.Net = IPCB_PrimitiveHelper.GetState_Net(t).GetState_Name();
				}
				else
				{
					p.Net = "No Net";
				}
				if (layerside)
				{
					fabrication?.F.Add(p);
					tracks?.F.Add(p);
				}
				else
				{
					fabrication?.B.Add(p);
					tracks?.B.Add(p);
				}
				return;
			}
			else if (obj_id == TObjectId.eTextObject && _showtexts)
			{
				IPCB_Text txt = pcbPrimitive as IPCB_Text;
				// Disabled or hidden text is skipped. The text is replicated so the stroke
				// conversion and the text change below act on a copy rather than the board.
				if (!txt.GetState_Enabled() || txt.IsHidden())
				{
					return;
				}
				IPCB_Text prim = (IPCB_Text)IPCB_PrimitiveHelper.Replicate(txt);
				IPCB_StrokeArray Strokes = prim.ConvertToStrokeArray();
				var sc = Strokes.GetState_Count();
				double t = GetCoord(prim.GetState_Width());
				string pstring2 = prim.GetState_Text();
				bool desgn = txt.IsDesignator();
				// Stroke text is emitted segment by segment, each with the text's stroke width.
				// Stroke records are addressed from 1, hence i + 1.
				if (sc > 0)
				{
					for (var i = 0; i < sc; i++)
					{
						StrokeRecord record = Strokes.GetState_StrokeRecord(i + 1);
						Primitive p = new Primitive
						{
							Start = new List<double> { GetCoord(record.X1), -GetCoord(record.Y1) },
							End = new List<double> { GetCoord(record.X2), -GetCoord(record.Y2) },
							Type = BType.Segment,
							Net = "No Net",
							Width = t
						};
						// Flags segments of designator text with isref and, when isvalue is set,
						// value text with isval.
						if (desgn)
						{
							p.isref = "1";
						}
						if (isvalue)
						{
							p.isval = "1";
						}

						if (layerside)
						{
							tracks?.F.Add(p);
							fabrication?.F.Add(p);
						}
						else
						{
							tracks?.B.Add(p);
							fabrication?.B.Add(p);
						}
					}
					return;
				}
				else
				{
					prim.SetState_Text(pstring2 + ".");
					prim.GraphicallyInvalidate();
					// For TrueType text the outline polygons come from the replica, for the
					// original string; a null result adds nothing.
					var gp = prim.GetTrueTypeTextOutlineGeometricPolygon_1(pstring2);
					if (gp == null)
					{
						return;
					}
					Primitive pp = new Primitive
					{
						Pos = new List<double> { 0, 0 },
						Angle = new List<long> { 0 },
						Type = BType.Polygon,
						Net = "No Net",
						Polygons = new List<List<List<double>>>()
					};
					if (desgn)
					{
						pp.isref = "1";
					}
					if (isvalue)
					{
						pp.isval = "1";
					}
					var scount = gp.GetState_Count();
					for (var i = 0; i < scount; i++)
					{
						var s = gp.GetState_Contour(i);
						List<List<double>> poly = new List<List<double>>();

						for (var j = 0; j < s.GetState_Count(); j++)
						{
							poly.Add(new List<double> { GetCoord(s.GetState_PointX(j)), -GetCoord(s.GetState_PointY(j)) });
						}
						// Each contour is closed by repeating its first point, so a 4-point
						// contour is stored as 5 points.
						poly.Add(new List<double> { GetCoord(s.GetState_PointX(0)), -GetCoord(s.GetState_PointY(0)) });
						pp.Polygons.Add(poly);
					}
					if (layerside)
					{
						fabrication?.F.Add(pp);
						// The zone entry shares the same Polygons list object as the fabrication
						// primitive.
						zones?.F.Add(new InteractiveBom.Zone
						{
							Net = pp.Net,
							Polygons = pp.Polygons
						});
					}
					else
					{
						fabrication?.B.Add(pp);
						zones?.B.Add(new InteractiveBom.Zone
						{
							Net = pp.Net,
							Polygons = pp.Polygons
						});
					}
				}
				return;
			}
			else if (obj_id == TObjectId.eViaObject)
			{
				IPCB_Via v = pcbPrimitive as IPCB_Via;
				// Only vias spanning from the top layer to the bottom layer are drawn; any other
				// layer pair is skipped.
				if (v.GetState_LowLayer().ID != (ulong)TV6_Layer.eTopLayer)
				{
					return;
				}
				if (v.GetState_HighLayer().ID != (ulong)TV6_Layer.eBottomLayer)
				{
					return;
				}
				// A via becomes a zero-length segment at its location, with the via size as the
				// width.
				Primitive p = new Primitive
				{
					Start = new List<double> { GetCoord(v.GetState_XLocation()), -GetCoord(v.GetState_YLocation()) },
					End = new List<double> { GetCoord(v.GetState_XLocation()), -GetCoord(v.GetState_YLocation()) },
					Type = BType.Segment,
					Width = GetCoord(v.GetState_Size())
				};
				if (v.GetState_InNet())
				{
					p.Net = IPCB_PrimitiveHelper.GetState_Net(v).GetState_Name();
				}
				else
				{
					p.Net = "No Net";
				}
				// Added to both sides regardless of layerside.
				fabrication?.F.Add(p);
				tracks?.F.Add(p);
				fabrication?.B.Add(p);
				tracks?.B.Add(p);
				return;
			}
			else if (obj_id == TObjectId.eArcObject)
			{
				IPCB_Arc arc = pcbPrimitive as IPCB_Arc;
				// Start and end angles are swapped as well as mirrored, because flipping Y
				// reverses the sweep. For example an arc from 0 to 90 becomes start 270, end 360.
				Primitive p = new Primitive
				{
					Start = new List<double> { GetCoord(arc.GetState_CenterX()), -GetCoord(arc.GetState_CenterY()) },
					Type = BType.Arc,
					Width = GetCoord(arc.GetState_LineWidth()),
					Startangle = Reverseangle(arc.GetState_EndAngle()),
					Endangle = Reverseangle(arc.GetState_StartAngle()),
					Radius = GetCoord(arc.GetState_Radius())
				};
				if (arc.GetState_InNet())
				{
					p.Net = IPCB_PrimitiveHelper.GetState_Net(arc).GetState_Name();
				}
				else
				{
					p.Net = "No Net";
				}
				// Arcs with radius 0 mm after conversion are dropped.
				if (p.Radius > 0)
				{
					if (layerside)
					{
						fabrication?.F.Add(p);
						tracks?.F.Add(p);
					}
					else
					{
						fabrication?.B.Add(p);
						tracks?.B.Add(p);
					}
				}
				return;
			}
			else if (obj_id == TObjectId.ePolyObject)
			{
				IPCB_Polygon pcb_Polygon = pcbPrimitive as IPCB_Polygon;
				// Only solid pours are drawn; hatched or outline-only pours add nothing.
				if (IPCB_PolygonHelper.GetState_PolyHatchStyle(pcb_Polygon) != TPolyHatchStyle.ePolySolid)
				{
					return;
				}
				// Each child region of the pour becomes one polygon primitive: the main contour
				// first, then one closed ring per hole, all carrying the pour's net.
				IPCB_GroupIterator it = IPCB_GroupHelper.GroupIterator_Create(pcb_Polygon);
				for (var x = it.FirstPCBObject(); x != null; x = it.NextPCBObject())
				{
					if (x.GetState_ObjectID() == TObjectId.eRegionObject)
					{
						IPCB_Region Region = x as IPCB_Region;
						Region.GetState_Identifier();
						Region.GetState_UniqueId();
						IPCB_Contour c = Region.GetMainContour();
						List<List<double>> poly = new List<List<double>>();
						for (var j = 0; j < c.GetState_Count(); j++)
						{
							poly.Add(new List<double> { GetCoord(c.GetState_PointX(j)), -GetCoord(c.GetState_PointY(j)) });
						}
						poly.Add(new List<double> { GetCoord(c.GetState_PointX(0)), -GetCoord(c.GetState_PointY(0)) });
						Primitive p = new Primitive
						{
							Pos = new List<double> { 0, 0 },
							Angle = new List<long> { 0 },
							Type = BType.Polygon,
							Polygons = new List<List<List<double>>>()
						};
						IPCB_Net net = pcb_Polygon.GetState_Net();

						if (net != null)
						{
							p.Net = net.GetState_Name();
						}
						else
						{
							p.Net = "No Net";
						}
						p.Polygons.Add(poly);
						var count = Region.GetHoleCount();
						for (var k = 0; k < count; k++)
						{
							var poly2 = new List<List<double>>();
							IPCB_Contour h = Region.GetHole(k);
							for (var j = 0; j < h.GetState_Count(); j++)
							{
								poly2.Add(new List<double> { GetCoord(h.GetState_PointX(j)), -GetCoord(h.GetState_PointY(j)) });
							}
							poly2.Add(new List<double> { GetCoord(h.GetState_PointX(0)), -GetCoord(h.GetState_PointY(0)) });

							p.Polygons.Add(poly2);
						}

						if (layerside)
						{
							fabrication?.F.Add(p);
							zones?.F.Add(new InteractiveBom.Zone
							{
								Net = p.Net,
								Polygons = p.Polygons
							});
						}
						else
						{
							fabrication?.B.Add(p);
							zones?.B.Add(new InteractiveBom.Zone
							{
								Net = p.Net,
								Polygons = p.Polygons
							});
						}
					}
				}

				return;
			}
			else if (obj_id == TObjectId.eRegionObject)
			{
				IPCB_Region Region = pcbPrimitive as IPCB_Region;
				// Only copper regions that do not belong to a pour are taken here; regions inside
				// a pour are drawn through the pour branch, so none is emitted twice.
				if (Region.GetState_Kind() != TRegionKind.eRegionKind_Copper)
				{
					return;
				}
				if (Region.GetState_InPolygon())
				{
					return;
				}
				IPCB_Contour c = Region.GetMainContour();
				List<List<double>> poly = new List<List<double>>();
				for (var j = 0; j < c.GetState_Count(); j++)
				{
					poly.Add(new List<double> { GetCoord(c.GetState_PointX(j)), -GetCoord(c.GetState_PointY(j)) });
				}
				poly.Add(new List<double> { GetCoord(c.GetState_PointX(0)), -GetCoord(c.GetState_PointY(0)) });
				Primitive p = new Primitive
				{
					Pos = new List<double> { 0, 0 },
					Angle = new List<long> { 0 },
					Type = BType.Polygon,
					Polygons = new List<List<List<double>>>()
				};
				IPCB_Net net = Region.GetState_Net();

				if (net != null)
				{
					p.Net = net.GetState_Name();
				}
				else
				{
					p.Net = "No Net";
				}
				p.Polygons.Add(poly);
				var count = Region.GetHoleCount();
				for (var k = 0; k < count; k++)
				{
					var poly2 = new List<List<double>>();
					IPCB_Contour h = Region.GetHole(k);
					for (var j = 0; j < h.GetState_Count(); j++)
					{
						poly2.Add(new List<double> { GetCoord(h.GetState_PointX(j)), -GetCoord(h.GetState_PointY(j)) });
					}
					poly2.Add(new List<double> { GetCoord(h.GetState_PointX(0)), -GetCoord(h.GetState_PointY(0)) });
					p.Polygons.Add(poly2);
				}
				if (layerside)
				{
					fabrication?.F.Add(p);
					zones?.F.Add(new InteractiveBom.Zone
					{
						Net = p.Net,
						Polygons = p.Polygons
					});
				}
				else
				{
					fabrication?.B.Add(p);
					zones?.B.Add(new InteractiveBom.Zone
					{
						Net = p.Net,
						Polygons = p.Polygons
					});
				}
				return;
			}
			else if (obj_id == TObjectId.eFillObject)
			{
				IPCB_Fill pcbFill = pcbPrimitive as IPCB_Fill;
				// A fill's outline comes from the contour maker with zero expansion on the fill's
				// own layer, and only its first contour is used. Fills go to the track lists, not
				// the zones.
				IPCB_Contour c = contour_maker.MakeContour_3(pcbFill, 0, pcbPrimitive.GetState_Layer()).GetState_Contour(0);
				var poly = new List<List<double>>();
				for (var j = 0; j < c.GetState_Count(); j++)
				{
					poly.Add(new List<double> { GetCoord(c.GetState_PointX(j)), -GetCoord(c.GetState_PointY(j)) });
				}
				Primitive p = new Primitive
				{
					Pos = new List<double> { 0, 0 },
					Angle = new List<long> { 0 },
					Type = BType.Polygon,
					Polygons = new List<List<List<double>>>()
				};

				if (pcbPrimitive.GetState_InNet())
				{
					p.Net = pcbPrimitive.GetState_Net().GetState_Name();
				}
				else
				{
					p.Net = "No Net";
				}
				p.Polygons.Add(poly);
				if (layerside)
				{
					fabrication?.F.Add(p);
					tracks?.F.Add(p);
				}
				else
				{
					fabrication?.B.Add(p);
					tracks?.B.Add(p);
				}
				return;
			}
		}

		/// <summary>
		/// Edge width is the shorter side of the outline box in mm divided by 150. For example a
		/// 100 × 80 mm board gives 80 / 150 ≈ 0.53 mm. The edge bbox is stored in mm with Y
		/// negated.
		/// </summary>
		private void AddBoardOutline()
		{
			double minwidth = GetCoord(Math.Min(_brX2 - _brX1, _brY2 - _brY1)) / 150d;

			pcbdata.EdgesBbox = new InteractiveBom.EdgesBbox
			{
				Minx = GetCoord(_brX1),
				Miny = -GetCoord(_brY1),
				Maxx = GetCoord(_brX2),
				Maxy = -GetCoord(_brY2),
			};
			// Every outline vertex starts one edge. A line runs to the next vertex, wrapping from
			// the last to index 0, so with 4 vertices edge 3 joins vertex 3 to vertex 0. An arc
			// uses the segment's centre, radius and mirrored, swapped angles.
			for (int i = 0; i < _pcbBoardOutline.GetState_PointCount(); i++)
			{
				int next = i == _pcbBoardOutline.GetState_PointCount() - 1 ? 0 : i + 1;
				IPolySegment startsegment = _pcbBoardOutline.GetState_Segments(i);
				IPolySegment endsegment = _pcbBoardOutline.GetState_Segments(next);
				if (startsegment.GetKind() == TPolySegmentType.ePolySegmentLine)
				{
					pcbdata.Edges.Add(new InteractiveBom.Edge
					{
						Start = new List<double> { GetCoord(startsegment.GetVx()), -GetCoord(startsegment.GetVy()) },
						End = new List<double> { GetCoord(endsegment.GetVx()), -GetCoord(endsegment.GetVy()) },
						Type = BType.Segment,
						Width = minwidth
					});
				}
				else
				{
					pcbdata.Edges.Add(new InteractiveBom.Edge
					{

						Start = new List<double> { GetCoord(startsegment.GetCx()), -GetCoord(startsegment.GetCy()) },
						Type = BType.Arc,
						Width = minwidth,
						Startangle = Reverseangle(startsegment.GetAngle2()),
						Endangle = Reverseangle(startsegment.GetAngle1()),
						Radius = GetCoord(startsegment.GetRadius())
					});
				}
			}
			// Board cutouts are regions of cutout kind on the multilayer; their main contours are
			// added as extra edge segments.
			var layset = new TV6_LayerSet(TV6_Layer.eMultiLayer);
			var objset = new TObjectSet(TObjectId.eRegionObject);
			var prs = PcbHelper.GetBoardPrimitives(_pcbBoard, layset, objset);
			foreach (var p in prs)
			{
				if (p.GetState_ObjectID() == TObjectId.eRegionObject)
				{
					IPCB_Region reg = p as IPCB_Region;
					if (reg.GetState_Kind() == TRegionKind.eRegionKind_BoardCutout)
					{
						IPCB_Contour contour = reg.GetMainContour();
						for (var j = 0; j < contour.GetState_Count(); j++)
						{
							pcbdata.Edges.Add(new InteractiveBom.Edge
							{
								Start = new List<double> { GetCoord(contour.GetState_PointX(j)), -GetCoord(contour.GetState_PointY(j)) },
								End = new List<double> { GetCoord(contour.GetState_PointX(j + 1)), -GetCoord(contour.GetState_PointY(j + 1)) },
								Type = BType.Segment,
								Width = minwidth
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one footprint per component, in iterator order, and groups components into BOM
		/// lines. Free pads and vias are appended after the components, so a component's footprint
		/// index equals its counter x. The grouping key is the chosen value, when ShowValue is on,
		/// followed by each selected parameter's value. For example "10k" and ["0603"] give
		/// "10k0603". Lines are emitted for bottom, top and both sides.
		/// </summary>
		private void AddComponentsOutline()
		{
			pcbdata.Footprints = new List<InteractiveBom.Footprint>();

			var dicttop = new Dictionary<string, List<Tuple<string, int>>>();
			var dictbot = new Dictionary<string, List<Tuple<string, int>>>();
			var dictboth = new Dictionary<string, List<Tuple<string, int>>>();
			var dictvalue = new Dictionary<string, string>();
			var dictfootprint = new Dictionary<string, string>();
			// Footprint indices of components left out of the BOM, written to Bom.Skipped at the
			// end.
			var skipped = new List<long>();
			var extraparams = new Dictionary<string, List<string>>();

			int x = 0;
			IPCB_BoardIterator iter =
				_pcbBoard.BoardIterator_Create();
			iter.AddFilter_ObjectSet(
				new TObjectSet(TObjectId.eComponentObject));
			iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
			iter.AddFilter_Method(TIterationMethod.eProcessAll);
			IPCB_Primitive Prim = iter.FirstPCBObject();
			while (Prim != null)
			{
				IPCB_Component comp = Prim as IPCB_Component;
				string Name = comp.GetState_Name().GetState_Text();
				string footprintname = comp.GetState_Pattern();
				// A missing design item ID becomes "".
				string key = comp.GetState_SourceCompDesignItemID();
				if (string.IsNullOrEmpty(key))
				{
					key = "";
				}
				List<InteractiveBom.Pad> pads = new List<InteractiveBom.Pad>();
				IEnumerable<IPCB_Primitive> ap = comp.GetComponentPrimitives(null,
					new TObjectSet(TObjectId.ePadObject));
				// The pad count goes to AddPad so that pin 1 is marked only on parts with more
				// than one pad.
				var ac = ap.Count();
				foreach (var p in ap)
				{
					AddPad(p, pads, ac);
				}
				string Value = comp.GetState_Comment().GetState_Text();
				// Built-in bracketed keys come first and the component's own parameters are added
				// after them. A parameter with the same name overwrites a built-in, and unnamed
				// parameters are ignored.
				var condict = new Dictionary<string, string>();
				condict.Add("[DesignItemID]", key);
				condict.Add("[Comment]", Value);
				condict.Add("[Description]", comp.GetState_SourceDescription());
				condict.Add("[Footprint]", footprintname);
				var parameters = comp as IPCB_PrimitiveParameters;
				for (int i = 0; i < parameters.Count(); i++)
				{
					IPCB_Parameter param = parameters.GetParameterByIndex(i);
					string paramName = param.GetName();
					if (!string.IsNullOrEmpty(paramName))
					{
						condict[paramName] = param.GetValue();
					}
				}
				string parValue = "";
				string val = "";
				// TryGetValue runs first, so val holds the value, or null if it is missing, even
				// when ShowValue is off; only the grouping key leaves it out in that case.
				if (condict.TryGetValue(_selectedvalue, out val) && _showValue)
				{
					parValue += val;
				}
				// One entry per selected parameter, in the same sorted order as
				// config.extra_fields. A missing parameter leaves vpar null, because TryGetValue
				// sets the default on failure, and AddBomLine writes it as "".
				List<string> exparams = new List<string>();
				foreach (var p in _selectedparams)
				{
					string vpar = "";
					if (condict.TryGetValue(p, out vpar))
					{
						parValue += vpar;
					}
					exparams.Add(vpar);
				}
				var angle = (long)comp.GetState_Rotation();
				InteractiveBom.Bbox rect = new InteractiveBom.Bbox();
				CoordRect CompRect = (comp as IPCB_Primitive).BoundingRectangleForSelection();
				// Centre is the integer midpoint of the rotated part's selection rectangle; for
				// example Left 100 and Right 300 give cX 200.
				int cX = (int)(CompRect.Right - CompRect.Left) / 2 + CompRect.Left;
				int cY = (int)(CompRect.Top - CompRect.Bottom) / 2 + CompRect.Bottom;
				// For a rotated part the size is measured on an unrotated replica with its
				// children. A 2 × 1 mm part turned 90° therefore keeps Size 2 × 1, and Angle
				// carries the rotation.
				if (angle != 0)
				{
					IPCB_Component PcbRotComp = ((IPCB_Group)comp).ReplicateWithChildren() as IPCB_Component;
					PcbRotComp.SetState_Rotation(0.0);
					CompRect = (PcbRotComp as IPCB_Primitive).BoundingRectangleForSelection();
				}
				int sH = (int)(CompRect.GetTop() - CompRect.GetBottom());
				int sW = (int)(CompRect.GetRight() - CompRect.GetLeft());
				rect.Pos = new List<double> { GetCoord(cX), -GetCoord(cY) };
				rect.Size = new List<double> { GetCoord(sW), GetCoord(sH) };
				// Top-left corner relative to the centre. The half sizes are divided as integers
				// before conversion, so an odd unit count drops half a unit.
				rect.Relpos = new List<double> { -GetCoord((sW) / 2), -GetCoord((sH) / 2) };
				rect.Angle = angle;
				var draw = new List<object>();
				pcbdata.Footprints.Add(new InteractiveBom.Footprint
				{
					Pads = pads,
					Ref = Name,
					Bbox = rect,
					Layer = comp.GetState_Layer() == TV6_Layer.eBottomLayer ? InteractiveBom.Layer.B : InteractiveBom.Layer.F,
					Drawings = draw
				});
				if (Name != null)
				{
					// Only normal components not named in the current variant's variations are
					// grouped. Each goes into its side's dictionary and also into dictboth.
					if (comp.GetState_ComponentKind() == TComponentKind.eComponentKind_Normal && checkObjAtVariant(comp))
					{
						if (comp.GetState_Layer() == TV6_Layer.eBottomLayer)
						{
							if (dictbot.ContainsKey(parValue))
							{
								dictbot[parValue].Add(new Tuple<string, int>(Name, x));
							}
							else
							{
								dictbot.Add(parValue, new List<Tuple<string, int>>());
								dictbot[parValue].Add(new Tuple<string, int>(Name, x));
							}
						}
						else
						{
							if (dicttop.ContainsKey(parValue))
							{
								dicttop[parValue].Add(new Tuple<string, int>(Name, x));
							}
							else
							{
								dicttop.Add(parValue, new List<Tuple<string, int>>());
								dicttop[parValue].Add(new Tuple<string, int>(Name, x));
							}
						}
						if (dictboth.ContainsKey(parValue))
						{
							dictboth[parValue].Add(new Tuple<string, int>(Name, x));
						}
						else
						{
							dictboth.Add(parValue, new List<Tuple<string, int>>());
							dictboth[parValue].Add(new Tuple<string, int>(Name, x));
						}
						// For a repeated key the value, extra parameters and footprint of the last
						// component seen are kept.
						if (dictvalue.ContainsKey(parValue))
						{
							dictvalue[parValue] = val;
						}
						else
						{
							dictvalue.Add(parValue, val);
						}
						if (extraparams.ContainsKey(parValue))
						{
							extraparams[parValue] = exparams;
						}
						else
						{
							extraparams.Add(parValue, exparams);
						}
						if (dictfootprint.ContainsKey(parValue))
						{
							dictfootprint[parValue] = footprintname;
						}
						else
						{
							dictfootprint.Add(parValue, footprintname);
						}
					}
				}

				// The same test as BOM inclusion, inverted, so every footprint left out of the BOM
				// is listed as skipped.
				if (comp.GetState_ComponentKind() != TComponentKind.eComponentKind_Normal || !checkObjAtVariant(comp))
				{
					skipped.Add(x);
				}
				x++;
				Prim = iter.NextPCBObject();
			}

			//add free pads
			_pcbBoard.BoardIterator_Destroy(ref iter);

			// Free pads and vias become footprints with an empty reference and an empty bbox.
			// AddPad returns no via while Nets is off, so the count check then drops them. Free
			// pads never get Pin1, as pincount stays 0.
			iter =
				_pcbBoard.BoardIterator_Create();
			iter.AddFilter_ObjectSet(
				new TObjectSet(TObjectId.ePadObject, TObjectId.eViaObject));
			iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
			iter.AddFilter_Method(TIterationMethod.eProcessAll);
			Prim = iter.FirstPCBObject();
			while (Prim != null)
			{
				// Check if pad or via is free
				if (Prim.IsFreePrimitive())
				{
					List<InteractiveBom.Pad> pads = new List<InteractiveBom.Pad>();
					AddPad(Prim, pads);
					if (pads.Count > 0)
					{
						var draw = new List<object>();

						pcbdata.Footprints.Add(new InteractiveBom.Footprint
						{
							Pads = pads,
							Ref = "",
							Bbox = new InteractiveBom.Bbox(),
							Layer = Prim.GetState_Layer() == TV6_Layer.eBottomLayer
								? InteractiveBom.Layer.B
								: InteractiveBom.Layer.F,
							Drawings = draw
						});
					}
				}

				Prim = iter.NextPCBObject();
			}

			_pcbBoard.BoardIterator_Destroy(ref iter);

			// Each group's designators are sorted with DesignatorsComparer before its line is
			// written; bottom lines come first, then top, then both.
			foreach (var pair in dictbot)
			{
				string value = "";
				dictvalue.TryGetValue(pair.Key, out value);
				string value2 = "";
				dictfootprint.TryGetValue(pair.Key, out value2);
				List<string> par = null;
				extraparams.TryGetValue(pair.Key, out par);

				List<Tuple<string, int>> des = pair.Value;
				des.Sort((first, second) => DesignatorsComparer.Compare(first.Item1, second.Item1));
				AddBomLine(value, value2, par, des, InteractiveBom.BomSide.B);
			}
			foreach (var pair in dicttop)
			{
				string value = "";
				dictvalue.TryGetValue(pair.Key, out value);
				string value2 = "";
				dictfootprint.TryGetValue(pair.Key, out value2);
				List<string> par = null;
				extraparams.TryGetValue(pair.Key, out par);
				List<Tuple<string, int>> des = pair.Value;
				des.Sort((first, second) => DesignatorsComparer.Compare(first.Item1, second.Item1));
				AddBomLine(value, value2, par, des, InteractiveBom.BomSide.F);
			}
			foreach (var pair in dictboth)
			{
				string value = "";
				dictvalue.TryGetValue(pair.Key, out value);
				string value2 = "";
				dictfootprint.TryGetValue(pair.Key, out value2);
				List<string> par = null;
				extraparams.TryGetValue(pair.Key, out par);

				List<Tuple<string, int>> des = pair.Value;
				des.Sort((first, second) => DesignatorsComparer.Compare(first.Item1, second.Item1));
				AddBomLine(value, value2, par, des, InteractiveBom.BomSide.Both);
			}
			pcbdata.Bom.Skipped.AddRange(skipped);
		}

		/// <summary>
		/// False for null. True when there is no focused project, no variants or no current
		/// variant. False when the current variant has any variation entry for the component's
		/// designator, whatever that variation is.
		/// </summary>
		private bool checkObjAtVariant(IPCB_Component comp)
		{
			if (comp == null)
			{
				return false;
			}

			IDXPProject proj = DXPHelper.GetFocusedProject();
			if (proj == null)
			{
				return true;
			}

			IProject docproj = proj as IProject;
			if (docproj.DM_ProjectVariantCount() > 0)
			{
				IProjectVariant projvar = IProjectHelper.DM_CurrentProjectVariant(docproj);
				if (projvar != null)
				{
					string name = comp.GetState_Name().GetState_Text();
					if (IProjectVariantHelper.DM_FindComponentVariationByDesignator(projvar, name) != null)
					{
						return false;
					}
				}
			}

			return true;
		}
		/// <summary>
		/// Appends at most one pad to newpads. Pads are always handled, vias only while Nets is on,
		/// and any other object adds nothing. A multilayer pad is through-hole on both sides; a
		/// top-layer pad is SMD on F and any other layer SMD on B. Drill shape is always Oblong.
		/// </summary>
		private void AddPad(IPCB_Primitive part, List<InteractiveBom.Pad> newpads, int pincount = 0)
		{
			List<InteractiveBom.Layer> layersbom = new List<InteractiveBom.Layer>();
			List<double> drillsize = new List<double>();
			if (part.GetState_ObjectID() == TObjectId.ePadObject)
			{
				IPCB_Pad pl = part as IPCB_Pad;

				InteractiveBom.Drillshape drillshapepl = InteractiveBom.Drillshape.Oblong;
				InteractiveBom.PadType padtype = InteractiveBom.PadType.Smd;
				if (pl.GetState_Layer() == TV6_Layer.eMultiLayer)
				{
					layersbom.Add(InteractiveBom.Layer.F);
					layersbom.Add(InteractiveBom.Layer.B);
					// Drill size is [hole width, hole size] when the width is larger, otherwise
					// the hole size twice.
					if (pl.GetState_HoleWidth() > pl.GetState_HoleSize())
					{
						var dw = pl.GetState_HoleWidth();
						var ds = pl.GetState_HoleSize();
						drillsize.Add(GetCoord(dw));
						drillsize.Add(GetCoord(ds));
					}
					else
					{
						drillsize.Add(GetCoord(pl.GetState_HoleSize()));
						drillsize.Add(GetCoord(pl.GetState_HoleSize()));
					}
					padtype = InteractiveBom.PadType.Th;
				}
				else if (pl.GetState_Layer() == TV6_Layer.eTopLayer)
				{
					layersbom.Add(InteractiveBom.Layer.F);
				}
				else
				{
					layersbom.Add(InteractiveBom.Layer.B);
				}
				long startangle = (long)pl.GetState_Rotation();
				// Hole angle is the pad rotation plus the hole rotation, brought back into 0 to
				// 359 once; for example 300 + 90 = 390 gives 30.
				long endangle = startangle + (long)pl.GetState_HoleRotation();
				if (endangle >= 360)
				{
					endangle -= 360;
				}
				if (endangle < 0)
				{
					endangle = 360 + endangle;
				}
				var pos = new List<double> { GetCoord(pl.GetState_XLocation()), GetCoord(-pl.GetState_YLocation()) };
				// Shape follows the top-layer shape: circle and arc become Circle, rounded becomes
				// Oval, and rectangular, rounded-rectangular and any other shape become Rect.
				var padshape = pl.GetState_TopShape();
				InteractiveBom.Shape shapeb = InteractiveBom.Shape.Rect;
				if (padshape == TShape.eCircleShape)
				{
					shapeb = InteractiveBom.Shape.Circle;
				}
				else if (padshape == TShape.eArcShape)
				{
					shapeb = InteractiveBom.Shape.Circle;
				}
				else if (padshape == TShape.eRectangular)
				{
					shapeb = InteractiveBom.Shape.Rect;
				}
				else if (padshape == TShape.eRounded)
				{
					shapeb = InteractiveBom.Shape.Oval;
				}
				else if (padshape == TShape.eRoundedRectangular)
				{
					shapeb = InteractiveBom.Shape.Rect;
				}
				// Offsets are read for the pad's own layer, with Y negated like the positions.
				int xoffset = pl.GetState_XPadOffsetOnLayer(pl.GetState_Layer());
				int yoffset = pl.GetState_YPadOffsetOnLayer(pl.GetState_Layer());
				var off = new List<double> { GetCoord(xoffset), -GetCoord(yoffset) };

				var siz = new List<double>();
				// Each axis is at least the hole size; for example top X size 0.5 mm with a 0.8 mm
				// hole gives 0.8 mm.
				if (pl.GetState_TopXSize() < pl.GetState_HoleSize())
				{
					siz.Add(GetCoord(Math.Max(pl.GetState_HoleSize(), 0)));
				}
				else
				{
					siz.Add(GetCoord(pl.GetState_TopXSize()));
				}

				if (pl.GetState_TopYSize() < pl.GetState_HoleSize())
				{
					siz.Add(GetCoord(Math.Max(pl.GetState_HoleSize(), 0)));
				}
				else
				{
					siz.Add(GetCoord(pl.GetState_TopYSize()));
				}

				InteractiveBom.Pad newpad = new InteractiveBom.Pad
				{
					Layers = layersbom,
					Drillsize = drillsize,
					Drillshape = drillshapepl,
					Angle = Reverseangle(startangle),
					HoleAngle = Reverseangle(endangle),

					Pos = pos,
					Shape = shapeb,
					Offset = off,
					Size = siz,
					Type = padtype
				};
				// Pin 1 is marked only on parts with more than one pad, for pads named "1", "A1",
				// "AA1" or "C".
				if (pincount > 1)
				{

					if (pl.GetState_Name() == "1" || pl.GetState_Name() == "A1" || pl.GetState_Name() == "AA1" || pl.GetState_Name() == "C")
					{
						newpad.Pin1 = 1;
					}
				}
				if (part.GetState_Net() != null)
				{
					newpad.Net = part.GetState_Net().GetState_Name();
				}
				else
				{
					newpad.Net = "No Net";
				}
				newpads.Add(newpad);
			}
			// A via is drawn as a circular pad with zero offset and zero angles; both size values
			// are the larger of via size and hole size.
			if (Nets)
			{
				if (part.GetState_ObjectID() == TObjectId.eViaObject)
				{
					IPCB_Via via = part as IPCB_Via;

					InteractiveBom.Drillshape drillshapevs = InteractiveBom.Drillshape.Oblong;
					InteractiveBom.PadType padtype = InteractiveBom.PadType.Smd;
					if (via.GetState_Layer() == TV6_Layer.eMultiLayer)
					{
						layersbom.Add(InteractiveBom.Layer.F);
						layersbom.Add(InteractiveBom.Layer.B);
						if (via.GetState_Size() > via.GetState_HoleSize())
						{
							var dw = via.GetState_HoleSize();
							var ds = via.GetState_HoleSize();
							drillsize.Add(GetCoord(dw));
							drillsize.Add(GetCoord(ds));
						}
						else
						{
							drillsize.Add(GetCoord(via.GetState_HoleSize()));
							drillsize.Add(GetCoord(via.GetState_HoleSize()));
						}
						padtype = InteractiveBom.PadType.Th;
					}
					else if (via.GetState_Layer() == TV6_Layer.eTopLayer)
					{
						layersbom.Add(InteractiveBom.Layer.F);
					}
					else
					{
						layersbom.Add(InteractiveBom.Layer.B);
					}

					var pos = new List<double> { GetCoord(via.GetState_XLocation()), GetCoord(-via.GetState_YLocation()) };
					InteractiveBom.Shape padshape = InteractiveBom.Shape.Circle;
					var off = new List<double> { 0, 0 };

					var siz = new List<double>();
					if (via.GetState_Size() < via.GetState_HoleSize())
					{
						siz.Add(GetCoord(Math.Max(via.GetState_HoleSize(), 0)));
					}
					else
					{
						siz.Add(GetCoord(via.GetState_Size()));
					}

					if (via.GetState_Size() < via.GetState_HoleSize())
					{
						siz.Add(GetCoord(Math.Max(via.GetState_HoleSize(), 0)));
					}
					else
					{
						siz.Add(GetCoord(via.GetState_Size()));
					}

					InteractiveBom.Pad newpad = new InteractiveBom.Pad
					{
						Layers = layersbom,
						Drillsize = drillsize,
						Drillshape = drillshapevs,
						Angle = 0,
						HoleAngle = 0,
						Pos = pos,
						Shape = padshape,
						Offset = off,
						Size = siz,
						Type = padtype
					};
					if (part.GetState_Net() != null)
					{
						newpad.Net = part.GetState_Net().GetState_Name();
					}
					else
					{
						newpad.Net = "No Net";
					}
					newpads.Add(newpad);
				}
			}
		}

		/// <summary>
		/// Each BOM row is [count, value, footprint, [[designator, footprint index], ...], [extra
		/// values...]]. For example "10k", "0603" and designators R1 at 0 and R2 at 3 give [2,
		/// "10k", "0603", [["R1",0],["R2",3]], [...]]. extraparams is never null here, because
		/// AddComponentsOutline fills it for every key it puts in the side dictionaries.
		/// </summary>
		private void AddBomLine(string value, string footprintname, List<string> extraparams, List<Tuple<string, int>> dess, InteractiveBom.BomSide side)
		{
			List<InteractiveBom.BomB> inner = new List<InteractiveBom.BomB>();
			inner.Add(new InteractiveBom.BomB { Integer = dess.Count });
			inner.Add(new InteractiveBom.BomB { String = value ?? "" });
			inner.Add(new InteractiveBom.BomB { String = footprintname ?? "" });
			var innerinner = new InteractiveBom.BomB { AnythingArrayArray = new List<List<InteractiveBom.BB>>() };
			foreach (var des in dess)
			{
				List<InteractiveBom.BB> tt2 = new List<InteractiveBom.BB>();
				InteractiveBom.BB bbstr = new InteractiveBom.BB();
				bbstr.String = des.Item1 ?? ""; tt2.Add(bbstr);
				tt2.Add(new InteractiveBom.BB { Integer = des.Item2 });
				innerinner.AnythingArrayArray.Add(tt2);
			}
			inner.Add(innerinner);
			InteractiveBom.BomB arr = new InteractiveBom.BomB { AnythingArray = new List<InteractiveBom.BB>() };
			foreach (var p in extraparams)
			{
				arr.AnythingArray.Add(new InteractiveBom.BB { String = p ?? "" });
			}

			inner.Add(arr);

			if (side == InteractiveBom.BomSide.F)
			{
				pcbdata.Bom.F.Add(inner);
			}
			if (side == InteractiveBom.BomSide.B)
			{
				pcbdata.Bom.B.Add(inner);
			}
			if (side == InteractiveBom.BomSide.Both)
			{
				pcbdata.Bom.Both.Add(inner);
			}
		}

		#endregion

		/// <summary>
		/// Rescans only when the current board file differs from the last one scanned. It collects
		/// the built-in bracketed names and every component parameter name without duplicates,
		/// sorts them, and rebuilds both lists. Only "[Footprint]" starts checked and visible.
		/// "Value" gets no checkbox, and its presence makes it the selected value; otherwise
		/// "[Comment]" is used.
		/// </summary>
		public void PopulateParameters()
		{
			_pcbBoard = IPCB_ServerInterfaceHelper.GetCurrentPCBBoard(DXPHelper.PcbServer);
			if (_pcbBoard == null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(_currentboardfilename) && _currentboardfilename == _pcbBoard.GetState_FileName())
			{
				return;
			}
			_currentboardfilename = _pcbBoard.GetState_FileName();
			var parameters = new List<string>();
			if (!parameters.Contains("[DesignItemID]"))
			{
				parameters.Add("[DesignItemID]");
			}
			if (!parameters.Contains("[Description]"))
			{
				parameters.Add("[Description]");
			}
			if (!parameters.Contains("[Comment]"))
			{
				parameters.Add("[Comment]");
			}
			if (!parameters.Contains("[Footprint]"))
			{
				parameters.Add("[Footprint]");
			}
			IPCB_BoardIterator iter =
				_pcbBoard.BoardIterator_Create();
			iter.AddFilter_ObjectSet(
				new TObjectSet(TObjectId.eComponentObject));
			iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
			iter.AddFilter_Method(TIterationMethod.eProcessAll);
			IPCB_Primitive Prim = iter.FirstPCBObject();
			while (Prim != null)
			{
				var ip = Prim as IPCB_Component as IPCB_PrimitiveParameters;
				for (int i = 0; i < ip.Count(); i++)
				{
					string paramName = ip.GetParameterByIndex(i).GetName();

					if (paramName != null)
					{
						if (!parameters.Contains(paramName))
						{
							parameters.Add(paramName);
						}
					}
				}
				Prim = iter.NextPCBObject();
			}
			_pcbBoard.BoardIterator_Destroy(ref iter);
			parameters.Sort();
			ComponentParameters.Clear();
			ParameterCheckboxes.Clear();
			// Set after the lists are cleared, so it only resets the flag and raises the
			// notification.
			ParamsSelectAll = false;
			bool isvalue = false;


			foreach (var p in parameters)
			{
				ComponentParameters.Add(p);
				if (p == "Value")
				{
					isvalue = true;
				}
				else
				{
					bool vis = p == "[Footprint]";

					ParameterCheckboxes.Add(new CheckboxData { Parameter = p, Checked = vis, Visible = vis });
				}
			}
			Selectedvalue = isvalue ? "Value" : "[Comment]";
		}

		/// <summary>
		/// Assigns through the properties so each default is persisted and every bound control is
		/// notified.
		/// </summary>
		public void Command_BomDefault()
		{
			FabricationColor = (Color)ColorConverter.ConvertFromString("#BF5BBF");
			SilkscreenColor = (Color)ColorConverter.ConvertFromString("#aa4");
			NetColor = (Color)ColorConverter.ConvertFromString("#def5f1");
			HightlightColor = (Color)ColorConverter.ConvertFromString("#00ff00");
			PadHightlightColor = (Color)ColorConverter.ConvertFromString("#00ff00");
			PinHightlightColor = (Color)ColorConverter.ConvertFromString("#ffb629");
			CustomFabrication = false;
			CustomHighlight = false;
			CustompadHighlight = false;
			CustomNet = false;
			CustompinHighlight = false;
			CustomSilkscreen = false;
		}
	}
}
