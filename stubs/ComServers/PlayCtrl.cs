// Stands in for the in-document play control (WelroRex CALRAFENPlayCtrl, ProgID
// CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1, CLSID A0418111-CD85-4969-8385-297EC9EBB3A8), the button that
// Word holds as an inline OLE control: it keeps its label and time stamp, and reports a click on it
// (Word's primary verb) through OnNotify with ncClick.
using WelroRex;

namespace ComServers
{
    public class PlayCtrl : CALRAFENPlayCtrl, IHCPlayControl
    {
        public string Name { get; set; } = string.Empty;

        public ulong Time { get; set; }

        public event _IHCPlayControlEvents_OnNotifyEventHandler OnNotify;

        /// <summary>Verb 0, the primary verb, is a click.</summary>
        public void DoVerb(int iVerb)
        {
            int param = 0;
            if (iVerb == 0 && OnNotify != null)
                OnNotify(this, HCPlayControlNotifyCode.ncClick, ref param);
        }
    }
}
