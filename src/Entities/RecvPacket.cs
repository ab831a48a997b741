/*
 * Carries one machine event from the socket and FANUC readers to the database queue, with
 * timestamp text, machine IP, lamp flags and counts.
 */
namespace NorneRix.Entities {
    public class RecvPacket {
        public string wo_dt { get; set; }
        public string mc_ip { get; set; }
        public string mc_nm { get; set; }
        public string lot_no { get; set; }
        /// <summary>
        /// Queued events set 1 per counted piece, while a FANUC tracking slot uses 999 until the
        /// machine's first total count is read.
        /// </summary>
        public int wo_cnt { get; set; }
        public int bad_cnt { get; set; }
        public int total_cnt { get; set; }
        public int lamp_r { get; set; }
        public int lamp_y { get; set; }
        public int lamp_g { get; set; }
    }
}
