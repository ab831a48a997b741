/*
 * Plain data holder that Env.ReadCSV fills field by field before the database save. It does no
 * checking, and wo_cnt is its only numeric field.
 */
namespace NorneRix.Entities
{
    /// <summary>
    /// One row of a work-plan CSV file.
    /// </summary>
    public class WORK_PLAN
    {
        string _wodt;
        public string wo_dt
        {
            get {return _wodt;}
            set { _wodt = value; }
        }
        string _ip;
        /// <summary>
        /// Filled from the fifth CSV column, although it is the second property here.
        /// </summary>
        public string mc_ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        string _mcnm;
        public string mc_nm
        {
            get { return _mcnm; }
            set { _mcnm = value; }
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
