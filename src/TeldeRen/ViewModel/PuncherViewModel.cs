using TeldeRen.Helpers;
using System;
using PCB;

namespace TeldeRen.ViewModel
{
    public class PuncherViewModel : ViewModelBase
    {
        private bool m_Copbalcrop;
        private int m_Punchoffset;
        private int m_Punchdistance;

        public PanelViewModel Parent { get; set; }
        private TeldeRen.Helpers.Units.Unit unit = Helpers.Units.Unit.mm;
        public PuncherViewModel(PanelViewModel panelViewModel)
        {
            m_Punchoffset = EDP.Utils.MMsToCoord(1.5);
            m_Punchdistance = EDP.Utils.MMsToCoord(1.5);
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
                RaisePropertyChanged(nameof(Punchdistance));
                RaisePropertyChanged(nameof(Punchoffset));
            }
        }

        public string Punchdistance
        {
            get { return $"{Units.ToBoardUnit(m_Punchdistance, Unit)}{Unit.ToString()}"; }

            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    if (Math.Abs(val) < EDP.Utils.MMsToCoord(0.2))
                    {
                        val = EDP.Utils.MMsToCoord(0.2);
                    }

                    m_Punchdistance = Math.Abs(val);
                }
            }
        }
        public string Punchoffset
        {
            get { return $"{Units.ToBoardUnit(m_Punchoffset, Unit)}{Unit.ToString()}"; }

            set
            {
                if (Units.TryParseToInternal(value, Unit, out int val))
                {
                    if (Math.Abs(val) < EDP.Utils.MMsToCoord(0.2))
                    {
                        val = EDP.Utils.MMsToCoord(0.2);
                    }

                    m_Punchoffset = Math.Abs(val);
                }
            }
        }

        public void Command_Punch()
        {
            
        }      
    }
}
