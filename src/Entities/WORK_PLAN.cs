namespace NorneRix.Entities
{
    /// <summary>
    /// One row of a work-plan CSV file; the property wo_dt is backed by _wt_dt and mc_nm by _mccd.
    /// </summary>
    public class WORK_PLAN
    {
        string _wt_dt;
        public string wo_dt
        {
            get {return _wt_dt;}
            set { _wt_dt = value; }
        }
        string _ip;
        public string mc_ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        string _mccd;
        public string mc_nm
        {
            get { return _mccd; }
            set { _mccd = value; }
        }

        string _lotno;
        public string lot_no
        {
            get { return _lotno; }
            set { _lotno = value; }
        }

        int _wocnt;
        public int wo_cnt
        {
            get { return _wocnt; }
            set { _wocnt = value; }
        }
    }
}
