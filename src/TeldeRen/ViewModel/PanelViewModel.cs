using log4net;
using DXP;
using PCB;
using Altium.Controls.Wpf;
using System.Windows;
using ClipperLib;

namespace TeldeRen.ViewModel
{
    public class PanelViewModel : ViewModelBase
    {
        private bool _trimexpanded = true;
        private bool _ibomexpanded;
        private bool _balanceexpanded;
        private bool _puncherexpanded;
        private bool _qrexpanded;
        
        public BalanceViewModel BalanceViewModel { get; set; }
        public IBomViewModel IBomViewModel { get; set; }
        public TrimViewModel TrimViewModel { get; set; }
        public QrViewModel QrViewModel { get; set; }
        public PuncherViewModel PuncherViewModel { get; set; }
        private string unitstxt = "MMs";
        public PanelViewModel()
        {
            BalanceViewModel = new BalanceViewModel(this);
            IBomViewModel = new IBomViewModel(this);
            TrimViewModel = new TrimViewModel(this);
            QrViewModel = new QrViewModel(this);
            QrViewModel.CodeType = "QR";
            PuncherViewModel = new PuncherViewModel(this);
        }

        public string Unitstxt
        {
            get
            {
                return unitstxt;
            }
            set
            {
                unitstxt = value;

                TeldeRen.Helpers.Units.Unit unit = Helpers.Units.Unit.mil;

                if (value == "MMs") unit = Helpers.Units.Unit.mm;

                TrimViewModel.Unit = unit;
                BalanceViewModel.Unit = unit;
                QrViewModel.Unit = unit;
                PuncherViewModel.Unit = unit;
            }
        }

        public void Update()
        {
            IBomViewModel.PopulateParameters();
        }

        public bool IBomExpanded
        {
            get
            {
                return _ibomexpanded;
            }
            set
            {
                _ibomexpanded = value;
                if (value)
                {
                    BalanceExpanded = false;
                    PuncherExpanded = false;
                    QrExpanded = false;
                    TrimExpanded = false;
                }
                RaisePropertyChanged("IBomExpanded");
                 
            }
        }

        public bool BalanceExpanded
        {
            get
            {
                return _balanceexpanded;
            }
            set
            {
                _balanceexpanded = value;
                if (value)
                {
                    IBomExpanded = false;
                    PuncherExpanded = false;
                    QrExpanded = false;
                    TrimExpanded = false;
                }
                RaisePropertyChanged("BalanceExpanded");

            }
        }

        public bool PuncherExpanded
        {
            get
            {
                return _puncherexpanded;
            }
            set
            {
                _puncherexpanded = value;
                if (value)
                {
                    IBomExpanded = false;
                    BalanceExpanded = false;
                    QrExpanded = false;
                    TrimExpanded = false;
                }
                RaisePropertyChanged("PuncherExpanded");

            }
        }

        public bool QrExpanded
        {
            get
            {
                return _qrexpanded;
            }
            set
            {
                _qrexpanded = value;
                if (value)
                {
                    IBomExpanded = false;
                    PuncherExpanded = false;
                    BalanceExpanded = false;
                    TrimExpanded = false;
                }
                RaisePropertyChanged("QrExpanded");

            }
        }
        public bool TrimExpanded
        {
            get
            {
                return _trimexpanded;
            }
            set
            {
                _trimexpanded = value;
                if (value)
                {
                    IBomExpanded = false;
                    PuncherExpanded = false;
                    BalanceExpanded = false;
                    QrExpanded = false;
                }
                RaisePropertyChanged("TrimExpanded");

            }
        }

        public bool Visible { get; set; }

        internal void UpdateTitle()
        {
            IBomViewModel.UpdateTitle();
        }
    }
}
